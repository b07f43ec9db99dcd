/*
 * Holds the image and text of one VR list cell for the menus to fill.
 */
using UnityEngine;
using UnityEngine.UI;

public class VRGoodsListItem : MonoBehaviour
{
    public Image childImage;
    public Text childText;


    void Start()
    {
    }

    void Update()
    {
    }
}
