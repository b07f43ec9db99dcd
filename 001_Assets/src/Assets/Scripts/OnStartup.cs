/*
 * Declares an empty MonoBehaviour component that adds no behaviour when attached.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnStartup : MonoBehaviour 
{
}
