/*
 * Drives a side bar of tab buttons (Furniture, Brand, Collect) that share one parent. ClickButton
 * walks every sibling tab: it shows or hides each one and moves the Brand tab depending on whether
 * MainLogic.Instance.vipId is set, highlights and locks the clicked tab, and greys out and unlocks
 * the others. The clicked tab's case records ClickStateButton, may ask MainLogic to load data, and
 * then calls SetPanelShow. SetPanelShow hides every name, texture and picture panel held by
 * MainLogic, shows the ones matching the state, and slides this bar to x 780 or 300.
 * SetABPanelShow is a separate entry that shows the AB name panel instead.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Oblavel;
public class SideBarMenuButtonController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so if several controllers exist, the one whose Awake ran last is the one
    /// reachable here.
    /// </summary>
    public static SideBarMenuButtonController Instance;
    /// <summary>
    /// 菜单按钮预设体
    /// </summary>
    public GameObject M_MenuButton;
    /// <summary>
    /// The tab chosen by the last ClickButton call; SetPanelShow switches on this field rather than
    /// on its arguments, so it must be set before SetPanelShow runs.
    /// </summary>
    public StateButton ClickStateButton;

    private void Awake()
    {
        Instance = this;
    }
    // Use this for initialization
    void Start()
    {
        // Start replaces whatever was assigned in the Inspector with this object itself.
        M_MenuButton = gameObject;
    }

    // Update is called once per frame
    void Update()
    {
    }

    private static Dictionary<string, int> rn;


    /// <summary>
    /// 点击按钮
    /// </summary>
    /// <param name="button">被点击的按钮变压器</param>
    public void ClickButton(Transform button)
    {
        // Enumerating a Transform yields its direct children, so the clicked tab and all its
        // siblings are visited.
        foreach (Transform tb in button.parent)
        {
            // With a vipId only the Brand tab stays active and moves up to y 0; without one every
            // tab is shown and Brand sits lower, at y -245.2.
            if (!string.IsNullOrEmpty(MainLogic.Instance.vipId))
            {
                if (tb.name == "Brand")
                {
                    tb.gameObject.SetActive(true);
                    tb.GetComponent<RectTransform>().anchoredPosition = new Vector3(105f, 0);
                }
                else
                    tb.gameObject.SetActive(false);
            }
            else
            {
                if (tb.name == "Brand")
                {
                    tb.GetComponent<RectTransform>().anchoredPosition = new Vector3(105f, -245.2f);
                }
                tb.gameObject.SetActive(true);
            }
            // Reference comparison: only the clicked tab runs the switch, and every other tab that
            // has a Button falls to the reset branch below.
            if (button == tb)
            {
                switch (button.name)
                {
                    case "Furniture":
                        ClickStateButton = StateButton.Furniture;
                        // In vip mode this case only requests the brand pictures and highlights
                        // the tab; the Button stays enabled and the panels are left as they are.
                        if (!string.IsNullOrEmpty(MainLogic.Instance.vipId))
                        {
                            MainLogic.Instance.ClickBrandPicId(MainLogic.Instance.vipId);

                            // Amber background with white icon and text is the selected look; the
                            // reset branch below restores the grey look.
                            EditButtonColor(tb.transform, new Color32(250, 192, 61, 255), Color.white, Color.white);
                        }
                        else
                        {
                            // spaceIndex remembers the last space whose goods categories were
                            // requested, so clicking again in the same space skips the request;
                            // for example, with spaceName cast to 3 and spaceIndex already 3,
                            // nothing is called.
                            if (EditorTool.Me.spaceIndex != (int)EditorTool.Me.spaceName)
                            {
                                EditorTool.Me.spaceIndex = (int)EditorTool.Me.spaceName;
                                MainLogic.Instance.CallSpaceToGoodsCat(((int)EditorTool.Me.spaceName).ToString());
                            }


                            EditButtonColor(tb.transform, new Color32(250, 192, 61, 255), Color.white, Color.white);
                            // Disabling the Button blocks repeat clicks on the active tab until
                            // another tab's click re-enables it at the end of the loop.
                            tb.GetComponent<Button>().enabled = false;

                            SetPanelShow(MainLogic.Instance.NamePanelOnGoods, MainLogic.Instance.TexturePanelOnGoods, MainLogic.Instance.IsShowOnGoods);
                        }
                        break;
                    case "Brand":
                        ClickStateButton = StateButton.Brand;
                        if (!string.IsNullOrEmpty(MainLogic.Instance.vipId))
                        {
                            MainLogic.Instance.ClickBrandPicId(MainLogic.Instance.vipId);

                            EditButtonColor(tb.transform, new Color32(250, 192, 61, 255), Color.white, Color.white);
                            tb.GetComponent<Button>().enabled = false;

                            SetPanelShow(MainLogic.Instance.NamePanelOnBrand, MainLogic.Instance.TexturePanelOnBrand, MainLogic.Instance.IsShowOnBrand);
                        }
                        else
                        {
                            // GreatBrandMenu runs only while IsGetSuppliersList is false.
                            if (!MainLogic.Instance.IsGetSuppliersList)
                            {
                                MainLogic.Instance.GreatBrandMenu();
                            }
                            EditButtonColor(tb.transform, new Color32(250, 192, 61, 255), Color.white, Color.white);
                            tb.GetComponent<Button>().enabled = false;

                            SetPanelShow(MainLogic.Instance.NamePanelOnBrand, MainLogic.Instance.TexturePanelOnBrand, MainLogic.Instance.IsShowOnBrand);
                        }
                        break;
                    case "Collect":
                        ClickStateButton = StateButton.Collect;
                        // A logged-out user only gets a toast, plus a request for the native login
                        // view under NativeUI; ClickStateButton is still set to Collect, but no
                        // highlight or panel change happens.
                        if (!TbServerBridge.Singleton.P_IsUserLogIn)
                        {
                            Oblavel.HomeBarNative.TbHomeBarNativeObj.Singleton.TbHomeBarNative_Toast_Short("请登录后在保存");
                            if (TbServerBridge.Singleton.P_UsingUIType == AppUIType.NativeUI)
                            {
                                Oblavel.HomeBarNative.TbHomeBarNativeObj.Singleton.Tb_U2A_UnityNeedLogInView();
                            }
                        }
                        else
                        {
                            // When the collect flag is raised, both flags are cleared and the
                            // collect categories are requested again; IsShowOnCollect is forced
                            // false, so SetPanelShow below hides the texture panel and places the
                            // bar at x 300.
                            if (JhShowProInfoManager.Me.IsCollectClick)
                            {
                                MainLogic.Instance.IsShowOnCollect = false;
                                JhShowProInfoManager.Me.IsCollectClick = false;
                                MainLogic.Instance.CallSpaceToCollectCat();
                            }

                            EditButtonColor(tb.transform, new Color32(250, 192, 61, 255), Color.white, Color.white);
                            tb.GetComponent<Button>().enabled = false;

                            SetPanelShow(MainLogic.Instance.NamePanelOnCollect, MainLogic.Instance.TexturePanelOnCollect, MainLogic.Instance.IsShowOnCollect);
                        }
                        break;
                    default:
                        break;
                }
            }
            else if (tb.GetComponent<Button>() != null)
            {
                // If a logged-out user clicked Collect, the other tabs keep their colours, because
                // that click was refused and the previous selection still stands.
                if (!TbServerBridge.Singleton.P_IsUserLogIn)
                {
                    if (button.name != "Collect")
                    {
                        EditButtonColor(tb.transform, new Color32(240, 240, 240, 255), new Color32(200, 200, 200, 255), new Color32(200, 200, 200, 255));
                    }
                }
                else
                {
                    EditButtonColor(tb.transform, new Color32(240, 240, 240, 255), new Color32(200, 200, 200, 255), new Color32(200, 200, 200, 255));
                }
                // Every tab that is not clicked ends up enabled again, undoing the lock put on the
                // previously selected tab.
                if (!tb.GetComponent<Button>().enabled)
                {
                    tb.GetComponent<Button>().enabled = true;
                }
            }
        }
    }
    /// <summary>
    /// 修改下标按钮颜色
    /// </summary>
    /// <param name="tager">目标未知</param>
    /// <param name="ImageColor">图片颜色</param>
    /// <param name="IconColor">底部小图颜色</param>
    /// <param name="TextColor">文本颜色</param>
    private void EditButtonColor(Transform tager, Color ImageColor, Color IconColor, Color TextColor)
    {
        // Expects an Image on the target and children named "icon" (Image) and "Text" (Text),
        // found through CoreUtility.findTransform.
        tager.GetComponent<Image>().color = ImageColor;
        CoreUtility.findTransform(tager, "icon").GetComponent<Image>().color = IconColor;
        CoreUtility.findTransform(tager, "Text").GetComponent<Text>().color = TextColor;
    }

    /// <summary>
    /// Shows only the AB name panel and hides the brand picture panel and the BrandSpace parent.
    /// Unlike SetPanelShow, it does not read or change ClickStateButton and does not move this bar.
    /// </summary>
    public void SetABPanelShow(bool IsShow)
    {
        MainLogic.Instance.NamePanelOnGoods.SetActive(false);
        MainLogic.Instance.NamePanelOnAB.SetActive(true);
        MainLogic.Instance.NamePanelOnCollect.SetActive(false);
        MainLogic.Instance.NamePanelOnBrand.SetActive(false);
        // Written through LogErrorFormat, so this state report shows up as an error entry.
        Debug.LogErrorFormat("---------SetABPanelShow,NamePanelOnBrand:{0}---------", MainLogic.Instance.NamePanelOnBrand.activeSelf);

        MainLogic.Instance.TexturePanelOnGoods.SetActive(false);
        MainLogic.Instance.TexturePanelOnCollect.SetActive(false);
        MainLogic.Instance.TexturePanelOnBrand.SetActive(false);
        MainLogic.Instance.PicPanelOnBrand.SetActive(false);
        MainLogic.Instance.BrandSpace.transform.parent.gameObject.SetActive(false);
        if (IsShow)
        {
            MainLogic.Instance.TexturePanelOnAB.SetActive(true);
        }
        else
        {
            // With no texture panel, the Finish child of the AB name panel is moved to (350, 199).
            MainLogic.Instance.NamePanelOnAB.transform.Find("Finish").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(350, 199, 0);

            MainLogic.Instance.TexturePanelOnAB.SetActive(false);

        }
    }
    /// <summary>
    /// 设置面板的状态
    /// </summary>
    /// <param name="NamePanel">名称面板</param>
    /// <param name="TexturePanel">圆形图片面板</param>
    /// <param name="IsShow">是否显示圆形图片面板</param>
    /// 
    private void SetPanelShow(GameObject NamePanel, GameObject TexturePanel, bool IsShow)
    {
        //隐藏掉所有的面板
        MainLogic.Instance.NamePanelOnGoods.SetActive(false);
        // Every panel is hidden first, so exactly the ones chosen below end up visible whatever
        // was shown before.
        MainLogic.Instance.NamePanelOnAB.SetActive(false);
        MainLogic.Instance.NamePanelOnCollect.SetActive(false);
        MainLogic.Instance.NamePanelOnBrand.SetActive(false);
        MainLogic.Instance.TexturePanelOnGoods.SetActive(false);
        MainLogic.Instance.TexturePanelOnAB.SetActive(false);
        MainLogic.Instance.TexturePanelOnCollect.SetActive(false);
        MainLogic.Instance.TexturePanelOnBrand.SetActive(false);
        MainLogic.Instance.PicPanelOnBrand.SetActive(false);

        // For Brand, the name panel shows only after a brand picture has been clicked, with
        // BrandSpace's parent shown only when there is no vipId; otherwise the brand picture panel
        // is shown instead. Finish has no branch, so with it all name panels stay hidden.
        switch (ClickStateButton)
        {
            case StateButton.Furniture:
                NamePanel.SetActive(true);
                MainLogic.Instance.BrandSpace.transform.parent.gameObject.SetActive(false);
                break;
            case StateButton.Brand:
                if (MainLogic.Instance.IsClickBrandPic)
                {
                    NamePanel.SetActive(true);
                    if (string.IsNullOrEmpty(MainLogic.Instance.vipId))
                        MainLogic.Instance.BrandSpace.transform.parent.gameObject.SetActive(true);
                    else
                        MainLogic.Instance.BrandSpace.transform.parent.gameObject.SetActive(false);
                }
                else
                {
                    NamePanel.SetActive(false);
                    MainLogic.Instance.PicPanelOnBrand.SetActive(true);
                    MainLogic.Instance.BrandSpace.transform.parent.gameObject.SetActive(false);
                }
                break;
            case StateButton.Collect:
                NamePanel.SetActive(true);
                MainLogic.Instance.BrandSpace.transform.parent.gameObject.SetActive(false);
                break;
            default:
                break;
        }

        // The bar sits at x 780 when the texture panel is visible and at x 300 when it is not; y
        // is reset to 0 either way.
        if (IsShow)
        {
            TexturePanel.SetActive(true);
            GetComponent<RectTransform>().anchoredPosition3D = new Vector3(780, 0);
        }
        else
        {
            TexturePanel.SetActive(false);
            GetComponent<RectTransform>().anchoredPosition3D = new Vector3(300, 0);
        }
    }
    /// <summary>
    /// 状态给按钮
    /// </summary>
    public enum StateButton
    {
        Furniture,
        Brand,
        Collect,
        /// <summary>
        /// Finish has no case in ClickButton or SetPanelShow.
        /// </summary>
        Finish
    }
}
