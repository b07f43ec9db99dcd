/*
 * Runs the goods (replacement) menu: a list of items under secondUiPlane whose children are named
 * by index ("0", "1", ...). The static show_flag gates all hovering and pressing, and the static
 * instance lets VrUiEvent and MenuController reach this object. Hovering keeps the index within
 * VRMainMenu.Instance.VrGoodsList, scrolls the list and highlights the child whose name matches
 * the index. PressCurrent replaces the selected furniture with the chosen goods, and a
 * load-completed handler then points VrController's hit object at the newly loaded product.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Oblavel;
using Oblavel.AssetBundleManager;
using com.welvilin;

public class SecondUiController : MonoBehaviour {

    public Transform secondUiPlane;
    public List<Transform> secondUiBtnObj;
    public static SecondUiController instance =null;
    /// <summary>
    /// -1 means nothing is selected, so HoverNext moves to 0. Unlike MenuController's index, this
    /// one belongs to each instance.
    /// </summary>
    private int buttonCurIndex;
    public static bool show_flag = false;
    public int ButtonCurIndex
    {
        get { return buttonCurIndex; }
        set { buttonCurIndex = value; }
    }

    private bool loadObjStyle = false;

    void Start()
    {
        // instance is set only once Start has run.
        instance = this;
        buttonCurIndex = -1;
        Hide();

        // The list is rebuilt from the plane's children, so any entries assigned in the Inspector
        // are dropped.
        if (secondUiBtnObj != null)
        {
            secondUiBtnObj.Clear();
            foreach (Transform btn in secondUiPlane)
            {
                secondUiBtnObj.Add(btn);
            }
        }
        // Unsubscribed in OnDestroy so the static event no longer calls this object after it is
        // destroyed.
        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_LoadAsset_Completed += OnTbProductRepObjLoadAssetCompleted;
    }

    void OnDestroy()
    {
        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_LoadAsset_Completed -= OnTbProductRepObjLoadAssetCompleted;
    }

    public void Hide()
    {
        this.secondUiPlane.gameObject.SetActive(false);
    }
    public void Show()
    {
        this.secondUiPlane.gameObject.SetActive(true);
    }

    
    public void HoverNext()
    {
        if (!show_flag)
        {
            return;
        }
        buttonCurIndex++;
        // Scrolls only when the new index lies between 1 and the last item, then clamps. With 3
        // goods the index goes -1 to 0 (no scroll), then 1 and 2 (each scrolled), and 3 is clamped
        // back to 2 without scrolling.
        if (buttonCurIndex <= (VRMainMenu.Instance.VrGoodsList.Count - 1) && buttonCurIndex > 0)
        {
            JoystickDownMoveSecondMenu();
        }
        if (buttonCurIndex > (VRMainMenu.Instance.VrGoodsList.Count - 1))
        {
            buttonCurIndex = VRMainMenu.Instance.VrGoodsList.Count - 1;
        }

        for (int i = 0; i < secondUiBtnObj.Count; i++)
        {
            // Items are matched by name, not by position, so each child's name must equal its
            // goods index.
            if (secondUiBtnObj[i].name == buttonCurIndex.ToString())
            {
                secondUiBtnObj[i].GetComponent<CanvasGroup>().alpha = 1f;
                secondUiBtnObj[i].GetComponent<RectTransform>().localScale = new Vector3(1.2f, 1.2f, 1.2f);
            }
            else
            {
                secondUiBtnObj[i].GetComponent<CanvasGroup>().alpha = 0.5f;
                secondUiBtnObj[i].GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
            }
        }

        VRMainMenu.Instance.GoodsButtonDrag(buttonCurIndex);
    }

    public void HoverPrev()
    {
        if (!show_flag)
        {
            return;
        }
        buttonCurIndex--;
        // Any index still 0 or above scrolls back. From 0 it drops to -1, does not scroll, and is
        // clamped back to 0.
        if (buttonCurIndex >= 0)
        {
            JoystickUpMoveUpSecondMenu();
        }
        if (buttonCurIndex < 0)
        {
            buttonCurIndex = 0;
        }

        for (int i = 0; i < secondUiBtnObj.Count; i++)
        {           
            if (secondUiBtnObj[i].name == buttonCurIndex.ToString())
            {
                secondUiBtnObj[i].GetComponent<CanvasGroup>().alpha = 1f;
                secondUiBtnObj[i].GetComponent<RectTransform>().localScale = new Vector3(1.2f, 1.2f, 1.2f);
            }
            else
            {
                secondUiBtnObj[i].GetComponent<CanvasGroup>().alpha = 0.5f;
                secondUiBtnObj[i].GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
            }
        }

        VRMainMenu.Instance.GoodsButtonDrag(buttonCurIndex);
    }

    public void PressCurrent()
    {
        if (!show_flag)
        {
            return;
        }
        // uniID stays 0 when no child name matches the index, so the first goods entry is used.
        int uniID = 0;
        foreach (Transform btn in secondUiBtnObj)
        {
            if (btn.name == buttonCurIndex.ToString())
            {
                 uniID= int.Parse(btn.name);
            }
        }
        
        // The new product takes the position and Euler angles of the current object, read before
        // that object is removed below.
        TbProduct_Rep_Obj tchangeFurniture = TbAssetsManager.Singleton.AskToAdd_NewProduct(VRMainMenu.Instance.VrGoodsList[uniID].info.Good_ID, UtilParam.Me.spaceName, (int)UtilParam.Me.channel, VrController.Me.vrHitObjectParent.transform.position, VrController.Me.vrHitObjectParent.transform.eulerAngles,true);
        tchangeFurniture.P_LayoutType = int.Parse(VrController.Me.LayType);
        TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(EUTBToEntityGlobalEvent.eUTBToEntityGlobalEvent_Entity_DeleteFurniture, null);
        // The old product is looked up from the hit object and removed only if the asset manager
        // finds it.
        TbProduct_Rep_Obj tObj = TbAssetsManager.Singleton.AskToTry_GetProductsRepObj(VrController.Me.vrHitObjectParent);
        if (null != tObj)
        {
            TbAssetsManager.Singleton.AskToRemove_Product(tObj);
            
        }
       
    }
    private void OnTbProductRepObjLoadAssetCompleted(TbProduct_Rep_Obj whichProductObj, bool wasDownloadOnly,bool isLoaded)
    {
        // Each completed load re-targets vrHitObjectParent, so later replacements and
        // ClickDeleteFurniture act on the loaded object.
        if (whichProductObj != null)
        {
            VrController.Me.vrHitObjectParent = whichProductObj.P_MainAssetObject;
        }
    }

    /// <summary>
    /// Moving down the list calls UpMove on VRMainMenu, and moving up calls DownMove.
    /// </summary>
    public void JoystickDownMoveSecondMenu()
    {
        VRMainMenu.Instance.UpMove();
    }

    public void JoystickUpMoveUpSecondMenu()
    {
        VRMainMenu.Instance.DownMove();
    }
}
