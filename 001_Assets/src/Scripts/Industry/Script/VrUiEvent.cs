/*
 * Opens, hides and resets the VR furniture menus, and switches input between the Mojing movement
 * input and InputManagerMenu. The static instance, set in Start, is read by the input and menu
 * components. firstMenuOpen is the flag they check before acting on menu input. ShowFirstMenu
 * places the menu in front of the camera and turns off walking; HideFirstMenu undoes this and
 * returns both menus to their initial look and indices.
 */
using MojingSample.CrossPlatformInput.MojingInput;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using com.welvilin;

public class VrUiEvent : MonoBehaviour {
    public static VrUiEvent instance;
    public Transform vrfirstPlaneUi;
    /// <summary>
    /// Set true only by the delayed coroutine started in ShowFirstMenu, and cleared by
    /// HideFirstMenu, MoveObjHideMenu and ClickDeleteFurniture.
    /// </summary>
    public bool firstMenuOpen = false;
    public MojingInputManager mojingInput;
    public InputManagerMenu inputManagerMenu;
    private MenuController menuController;
    private SecondUiController secondUiController;
    /// <summary>
    /// Set by ShowFirstMenu; InputManagerMenu ignores LEFT and RIGHT while it is true.
    /// </summary>
    private bool loadObjStyle = false;
    public GameObject RotateObjUI;
    public bool LoadObjStyle
    {
        get { return loadObjStyle; }
        set { loadObjStyle = value; }
    }

    void Start()
    {
        instance  = this;
        // Both controllers are looked up by path under the UI camera's parent, so the hierarchy
        // must contain these paths.
        menuController = CoreUtility.findGameObjectX(Util.UICameraObject.transform.parent.gameObject, "VRMenu/Menu").GetComponent<MenuController>();
        secondUiController = CoreUtility.findGameObjectX(Util.UICameraObject.transform.parent.gameObject, "VRMenu/Menu/MainMenu/ReplacementFurniture").GetComponent<SecondUiController>();

    }

    IEnumerator ControllerFirstMenuOpen(float waitTime)
    {
        // firstMenuOpen stays false for waitTime seconds, so InputManagerMenu's OK, UP, DOWN and C
        // handling ignores the menu until then.
        yield return new WaitForSeconds(waitTime);
        firstMenuOpen = true;
    }
    public void ShowFirstMenu()
    {
        // Resets the highlight to item 0; only its opacity is set here, not its scale.
        menuController.BtnCurIndex = 0;
        menuController.Button_Object[0].GetComponent<CanvasGroup>().alpha = 1f;
        // Input swap: movement input goes off and menu input goes on. HideFirstMenu reverses this.
        mojingInput.enabled = false;
        inputManagerMenu.enabled = true;
        VRMainMenu.Instance.VrMainButtonInit(VrController.Me.ObjID, VrController.Me.LayType);
        if (null != VRNewMainMenu.Instance)
        {
            VRNewMainMenu.Instance.VrMainButtonInit(VrController.Me.ObjID, VrController.Me.LayType);
        }
        vrfirstPlaneUi.gameObject.SetActive(true);
        loadObjStyle = true;
        // Turns the menu to the camera rig's yaw and places it at (0.3, 0, 1) * 1.2 = (0.36, 0,
        // 1.2) in the rig's local space, slightly to the right and ahead.
        vrfirstPlaneUi.GetComponent<RectTransform>().localEulerAngles = new Vector3(0, VrController.Me.CenterCamera.transform.parent.localEulerAngles.y, 0);
        vrfirstPlaneUi.transform.position = VrController.Me.CenterCamera.transform.parent.TransformPoint(new Vector3(0.3f, 0, 1f) * 1.2f);
        // Walking is disabled while the menu is open, provided the player root has a
        // Mojing1stController.
        Mojing1stController controllerMojing1st = VrController.Me.PlayerRoot.GetComponent<Mojing1stController>();
        if (controllerMojing1st != null) 
        {
            controllerMojing1st.enabled = false;
        }
        StartCoroutine(ControllerFirstMenuOpen(0.2f));
    }

    public void OpenSecondMenu()
    {
        SecondUiController.instance.Show();
        VRMainMenu.Instance.ClickReplacementFurniture();
    }

    public void HideFirstMenu()
    {
        // Undoes ShowFirstMenu and resets both menus. The goods index goes back to -1 so the next
        // HoverNext selects item 0, InitSecondUiPlane shrinks and empties the goods panel, and the
        // method ends by sending the delete-furniture event.
        menuController.BtnCurIndex = 0;
        Mojing1stController controllerMojing1st = VrController.Me.PlayerRoot.GetComponent<Mojing1stController>();
        if (controllerMojing1st != null)
        {
            controllerMojing1st.enabled = true;
        }
        VrController.Me.ShowEntityUI = true;
        firstMenuOpen = false;
        SecondUiController.show_flag = false;
        inputManagerMenu.enabled = false;
        mojingInput.enabled = true;
        VrController.Me.MonomerShow = false;
        vrfirstPlaneUi.gameObject.SetActive(false);
        CoreUtility.findGameObject(Util.UIRootObject, "VRMenu/Menu/MainMenu/FurnitureInformation/VrProductInfoBg").SetActive(false);
        InitializeFirestMenuItems();
        InitSecondUiPlane();
        InitializeSecondMenuItems();
        SecondUiController.instance.ButtonCurIndex = -1;
        //发送删除家具消息
        TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(EUTBToEntityGlobalEvent.eUTBToEntityGlobalEvent_Entity_DeleteFurniture, null);
    }

    /// <summary>
    /// Hides the menu for move/rotate mode and returns input to the Mojing input. Unlike
    /// HideFirstMenu, it leaves Mojing1stController disabled and resets no indices or menu items.
    /// </summary>
    public void MoveObjHideMenu()
    {
        vrfirstPlaneUi.gameObject.SetActive(false);
        inputManagerMenu.enabled = false;
        mojingInput.enabled = true;
        firstMenuOpen = false;
    }

    public void HideRotateMenu()
    {
        RotateObjUI.SetActive(false);
    }

    public void ClickDeleteFurniture()
    {
        // Destroys the current hit object and deactivates the whole MainMenu object, not only the
        // first plane.
        UtilToolFunction.DestroyEntity(VrController.Me.vrHitObjectParent, true);
        CoreUtility.findGameObjectX(Util.UICameraObject.transform.parent.gameObject, "VRMenu/Menu/MainMenu").gameObject.SetActive(false);
        firstMenuOpen = false;
    }

    public void ReturnFirstMenu()
    {
        // Leaves the first menu open and only hides and resets the goods panel. The goods index is
        // not reset, so hovering resumes from the previous item.
        SecondUiController.show_flag = false;
        secondUiController.Hide();
        InitializeSecondMenuItems();
    }
    public void InitializeFirestMenuItems()
    {
        if (menuController != null)
        {
            for (int i = 0; i < menuController.Button_Object.Count; i++)
            {
                menuController.Button_Object[i].GetComponent<CanvasGroup>().alpha = 0.5f;
                menuController.Button_Object[i].GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
            }
        }
    }
    public void InitializeSecondMenuItems()
    {
        if (secondUiController != null)
        {
            for (int i = 0; i < secondUiController.secondUiBtnObj.Count; i++)
            {
                // Resets the Image colour and scale; hover highlighting uses CanvasGroup alpha,
                // which is not touched here.
                secondUiController.secondUiBtnObj[i].GetComponent<Image>().color = new Color(1f, 1f, 1f);
                secondUiController.secondUiBtnObj[i].GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
            }
        }
    }
    public void InitSecondUiPlane()
    {
        // Collapses the goods panel to height 0 at a fixed anchored position, then clears each
        // item's image and text.
        SecondUiController.instance.secondUiPlane.GetComponent<RectTransform>().sizeDelta = new Vector2(200f, 0);
        SecondUiController.instance.secondUiPlane.GetComponent<RectTransform>().anchoredPosition = new Vector2(-99, 30);
        for (int i = 0; i < secondUiController.secondUiBtnObj.Count; i++)
        {
            secondUiController.secondUiBtnObj[i].GetComponent<VRGoodsListItem>().childImage.sprite = null;
            secondUiController.secondUiBtnObj[i].GetComponent<VRGoodsListItem>().childText.text = string.Empty;
        }
    }
}
