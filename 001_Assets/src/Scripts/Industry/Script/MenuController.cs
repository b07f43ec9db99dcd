/*
 * Drives the first VR menu: a set of buttons under firstPlane, highlighted one at a time by index.
 * The index lives in the static buttonCurIndex, which InputManagerMenu reads directly and
 * VrUiEvent sets through BtnCurIndex. Moving the highlight while the menu is open also switches
 * the side panels for that item, and PressCurrent runs the action of the highlighted item.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MenuController : MonoBehaviour {

    public List<Transform> Button_Object;
    /// <summary>
    /// Shared by all instances. It starts at -1, so the first HoverNext lands on 0.
    /// </summary>
    public static int buttonCurIndex = -1;
    public int BtnCurIndex
    {
        get { return buttonCurIndex; }
        set { buttonCurIndex = value; }
    }
    public Transform firstPlane;
    private GameObject ObjDetailsPanel;
    void Awake()
    {
        // The details panel toggled by ShowSecondMenuStyle, looked up once by its path under the
        // UI root.
        ObjDetailsPanel = CoreUtility.findGameObject(Util.UIRootObject, "VRMenu/Menu/MainMenu/FurnitureInformation/VrProductInfoBg");
    }

    void Start()
    {
        GetBtnList();
        // Highlights item 0. HoverNext skips the side panels while VrUiEvent has no instance or
        // the menu is closed.
        HoverNext();
    }

    /// <summary>
    /// Children are appended after any entries already assigned in the Inspector.
    /// </summary>
    public void GetBtnList()
    {
        foreach (Transform go in firstPlane)
        {
            Button_Object.Add(go);
        }

    }

    public void HoverNext()
    {
        buttonCurIndex ++;
        // Wraps past the end: with 5 buttons, index 4 becomes 5 % 5 = 0. Button_Object must not be
        // empty, or the modulo divides by zero.
        buttonCurIndex %= Button_Object.Count;
        // The highlighted button gets full opacity at 1.2 scale; all others get half opacity at
        // scale 1.
        for (int i = 0; i < Button_Object.Count; i++)
        {
            if (i != buttonCurIndex)
            {
                Button_Object[i].GetComponent<CanvasGroup>().alpha = 0.5f;
                Button_Object[i].GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
            }
            else
            {
                Button_Object[i].GetComponent<CanvasGroup>().alpha = 1f;
                Button_Object[i].GetComponent<RectTransform>().localScale = new Vector3(1.2f, 1.2f, 1.2f);
            }
        }
        if (VrUiEvent.instance != null && VrUiEvent.instance.firstMenuOpen)
        {
            ShowSecondMenuStyle();
        }
    }
    public void HoverPrev()
    {
        buttonCurIndex -- ;
        // Wraps below 0 to the last button, so with 5 buttons index 0 becomes 4.
        if (buttonCurIndex < 0)
        {
            buttonCurIndex = Button_Object.Count - 1;
        }
        for (int i = 0; i < Button_Object.Count; i++)
        {
            if (i != buttonCurIndex)
            {
                Button_Object[i].GetComponent<CanvasGroup>().alpha = 0.5f;
                Button_Object[i].GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
            }
            else
            {
                Button_Object[i].GetComponent<CanvasGroup>().alpha = 1f;
                Button_Object[i].GetComponent<RectTransform>().localScale = new Vector3(1.2f, 1.2f, 1.2f);
            }
        }
        if (VrUiEvent.instance != null && VrUiEvent.instance.firstMenuOpen)
        {
            ShowSecondMenuStyle();
        }
    }

    public void ShowSecondMenuStyle()
    {
        // Hover side effects: 0 hides the goods menu; 1 opens it and hides the details panel; 2
        // hides the goods menu, requests details for the selected object and shows the details
        // panel; 3 hides the details panel. Any other index changes nothing.
        switch (buttonCurIndex)
        {
            case 0:  SecondUiController.instance.Hide();
                break;
            case 1: VrUiEvent.instance.OpenSecondMenu();
                ObjDetailsPanel.SetActive(false);
                break;
            case 2: SecondUiController.instance.Hide();
                Oblavel.TbServerBridge.Singleton.Tb_GetGoodsDetail(VrController.Me.ObjID, null);
                ObjDetailsPanel.SetActive(true);
                break;
            case 3:  ObjDetailsPanel.SetActive(false);
                break;
            default:
                break;
            
        }
    }

    public void PressCurrent()
    {
        // Cases 1 and 2 do nothing on press; their panels open on hover instead.
        switch (buttonCurIndex)
        {
            case 0:	//移动旋转
                // Move mode is switched on before the menu hides and input goes back to the Mojing
                // input.
                VrController.Me.VrMoveObject = true;
                VrUiEvent.instance.MoveObjHideMenu();
                VRMainMenu.Instance.ClickMoveAndRotation();
                break;
            case 1://替换家具
                break;
            case 2://优惠券
                break;
            case 3://收藏
                VRMainMenu.Instance.ClickFurnitureCollect();
                break;
            // The delete event is sent before the entity is destroyed and the menu is closed.
            // HideFirstMenu then sends the same event again.
            case 4://删除家具
                 //发送删除家具消息
                TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(EUTBToEntityGlobalEvent.eUTBToEntityGlobalEvent_Entity_DeleteFurniture, null);
                VrUiEvent.instance.ClickDeleteFurniture();
                VrUiEvent.instance.HideFirstMenu();
                break;
            default:
                break;
        }
    }
    
}
