/*
 * On pointer down, picks the texture panel under the AddEntity panel's Tree that matches the
 * sidebar's current state (goods, brand or collect). It hands this button's GameObject to that
 * panel's ScrollViewDrag as CopyImg. Any other state, a missing panel or a panel without
 * ScrollViewDrag leaves CopyImg as it was.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DragInstanceButton : MonoBehaviour, IPointerDownHandler
{
    public Image childImage;
    public Text childText;
    void Start()
    {
    }
    public void OnPointerDown(PointerEventData data)
    {
        GameObject panel = null;
        switch (SideBarMenuButtonController.Instance.ClickStateButton)
        {
            case SideBarMenuButtonController.StateButton.Furniture:
                panel = CoreUtility.findGameObject(AddEntity.Me.gameObject, "Tree/TexturePanel_Goods");
                break;
            case SideBarMenuButtonController.StateButton.Brand:
                panel = CoreUtility.findGameObject(AddEntity.Me.gameObject, "Tree/TexturePanel_Brand");
                break;
            case SideBarMenuButtonController.StateButton.Collect:
                panel = CoreUtility.findGameObject(AddEntity.Me.gameObject, "Tree/TexturePanel_Collect");
                break;
            // Other sidebar states have no panel here, so the press is ignored.
            default:
                break;
        }
        if (null != panel)
        {
            ScrollViewDrag drag = panel.GetComponent<ScrollViewDrag>();
            if (null != drag)
            {
                drag.CopyImg = gameObject;
            }
        }
    }
}
