/*
 * Declares an empty MonoBehaviour; ProductDetailsPanelAnimation creates one only to host its
 * image-loading coroutines.
 */
using UnityEngine;
using UnityEngine.UI;

public class Bradetia_PicLoaderObj : MonoBehaviour
{

}
