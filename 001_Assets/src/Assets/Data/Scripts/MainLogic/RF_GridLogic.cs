// The VR goods list: its Content holds the grid (GridAndLoopOnVR) of the VR menus.
using UnityEngine;

public class RF_GridLogic : MonoBehaviour
{
    public static RF_GridLogic Instance;

    public GameObject Content;

    void Awake()
    {
        Instance = this;
        if (null == Content)
        {
            Transform content = transform.Find("Content");
            Content = null == content ? null : content.gameObject;
        }
    }
}
