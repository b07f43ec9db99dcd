/*
 * Main menu for the non-native UI. When P_UsingUIType is NativeUI, Awake, Start and OnDestroy
 * return at once and nothing is set up. Otherwise Awake caches singletons and child panels,
 * registers the panels with ApplicationUiTool, and subscribes to menu-button and network events,
 * which OnDestroy removes. Start restores the auto-login preference. OnMenuBtnClick activates only
 * the panel matching the clicked button's name, rebuilds ut.panelList, and highlights that
 * button's label.
 */
using Assets.Scripts.UI.Manager;
using Oblavel;
using UnityEngine;
using UnityEngine.UI;

public class MyAppController : MonoBehaviour
{
    private static MyAppController _instance;
    private Transform loginP, messageP, collectP, personalP, designerMyHomeP, menuBarP;
    private ApplicationUiTool ut;
    private TbServerBridge tsb;
    private Oblavel.HomeBarNative.TbHomeBarNativeObj hbNative;
    private LoadingPanel lp;

    /// <summary>
    /// Assigned only in Init, so it stays null when the native UI is used.
    /// </summary>
    public static MyAppController instance
    {
        get { return _instance; }
    }

    public string SelectBtn { get; private set; }

    private void Awake()
    {
        if (TbServerBridge.Singleton.P_UsingUIType == AppUIType.NativeUI)
        {
            return;
        }
        this.Init();
        RegisterEvent();


    }

    void OnDestroy()
    {
        if (TbServerBridge.Singleton.P_UsingUIType == AppUIType.NativeUI)
        {
            return;
        }
        UnRegisterEvent();
    }

    private void Init()
    {
        _instance = this;
        ut = ApplicationUiTool.Singleton;
        tsb = TbServerBridge.Singleton;
        hbNative = Oblavel.HomeBarNative.TbHomeBarNativeObj.Singleton;

        loginP = transform.Find("LoginPanel");
        messageP = transform.Find("MessagePanel");
        menuBarP = transform.Find("MenuBarPanel");
        personalP = transform.Find("DesignerPersonalCenterPanel");
        collectP = transform.Find("CollectPanel");
        designerMyHomeP = transform.Find("DesignMyHomePanel");

        ut.AddPanelToPanelStorage(loginP);
        ut.AddPanelToPanelStorage(messageP);
        ut.AddPanelToPanelStorage(menuBarP);
        ut.AddPanelToPanelStorage(personalP);
        ut.AddPanelToPanelStorage(collectP);
        ut.AddPanelToPanelStorage(designerMyHomeP);
    }

    void Start()
    {
        if (TbServerBridge.Singleton.P_UsingUIType == AppUIType.NativeUI)
        {
            return;
        }
        // PlayerPrefs.GetString returns an empty string for a missing key, so the first run stores
        // "True".
        string isAutoLoginStr = PlayerPrefs.GetString("isAutoLogin");
        if (isAutoLoginStr == null || isAutoLoginStr == string.Empty)
        {
            isAutoLoginStr = "True";
            PlayerPrefs.SetString("isAutoLogin", isAutoLoginStr);
        }
        // Any stored value other than exactly "True" turns auto-login off.
        bool isAutoLogin = isAutoLoginStr == "True";
        PersonalCenterPanelManager.instance.SetIsAutoLoginTog(isAutoLogin);
        TbServerBridge.Singleton.AutoLogin = isAutoLogin;
    }

    private void RegisterEvent()
    {
        // Buttons are found by child name, and those same names are compared as literals in
        // OnMenuBtnClick.
        menuBarP.Find("DesignMyHomeBtn").GetComponent<Assets.Scripts.UI.Btn.MainMenuBarBtn>().NameBtnClick += OnMenuBtnClick;
        menuBarP.Find("MessageBtn").GetComponent<Assets.Scripts.UI.Btn.MainMenuBarBtn>().NameBtnClick += OnMenuBtnClick;
        menuBarP.Find("PersonalCenterBtn").GetComponent<Assets.Scripts.UI.Btn.MainMenuBarBtn>().NameBtnClick += OnMenuBtnClick;
        menuBarP.Find("CollectBtn").GetComponent<Assets.Scripts.UI.Btn.MainMenuBarBtn>().NameBtnClick += OnMenuBtnClick;
        TbServerBridge._onServerBridge_NetworkNotOk += TSB__onServerBridge_NetworkNotOk;
        TbServerBridge._onServerBridge_NetworkBecameOk += TSB__onServerBridge_NetworkBecameOk;
    }

    /// <summary>
    /// Mirrors RegisterEvent; it needs menuBarP and the four buttons to still exist.
    /// </summary>
    private void UnRegisterEvent()
    {
        menuBarP.Find("DesignMyHomeBtn").GetComponent<Assets.Scripts.UI.Btn.MainMenuBarBtn>().NameBtnClick -= OnMenuBtnClick;
        menuBarP.Find("MessageBtn").GetComponent<Assets.Scripts.UI.Btn.MainMenuBarBtn>().NameBtnClick -= OnMenuBtnClick;
        menuBarP.Find("PersonalCenterBtn").GetComponent<Assets.Scripts.UI.Btn.MainMenuBarBtn>().NameBtnClick -= OnMenuBtnClick;
        menuBarP.Find("CollectBtn").GetComponent<Assets.Scripts.UI.Btn.MainMenuBarBtn>().NameBtnClick -= OnMenuBtnClick;
        TbServerBridge._onServerBridge_NetworkNotOk -= TSB__onServerBridge_NetworkNotOk;
        TbServerBridge._onServerBridge_NetworkBecameOk -= TSB__onServerBridge_NetworkBecameOk;
    }

    private void OnMenuBtnClick(string menuBtnName)
    {
        // The panel list is cleared first so each menu click starts a fresh stack.
        ut.ClearPanelList();
        SelectBtn = menuBtnName;
        Debug.Log(menuBtnName);
        if (menuBtnName != "MessageBtn")
        {
            messageP.gameObject.SetActive(false);
        }
        else
        {
            messageP.gameObject.SetActive(true);
            ut.InitPanel(messageP, 0, 1);
            // Pushes the panel's first child rather than the panel; the collect branch below
            // pushes the panel itself.
            ut.panelList.Add(messageP.GetChild(0));
            Oblavel.TbServerBridge.Singleton.Tb_ShowFriends();
        }

        if (menuBtnName != "CollectBtn")
        {
            collectP.gameObject.SetActive(false);
        }
        else
        {
            collectP.gameObject.SetActive(true);
            ut.panelList.Add(collectP);
            CollectPanelManager.instance.OnWorksTogValueChange(true);
        }

        if (menuBtnName != "PersonalCenterBtn")
        {
            personalP.gameObject.SetActive(false);
        }
        else
        {
            personalP.gameObject.SetActive(true);
            ut.InitPanel(personalP, 0, 1);
            ut.panelList.Add(personalP.GetChild(0));

            // When the user is not logged in, the login panel is pushed over the personal center.
            if (!ut.HaveLogin)
            {
                ut.InitPanel(loginP, 0, 1);
                ut.PanelPush(personalP, loginP, false, true);
            }
        }

        if (menuBtnName != "DesignMyHomeBtn")
        {
            designerMyHomeP.gameObject.SetActive(false);
        }
        else
        {
            Debug.Log(121212121212);
            designerMyHomeP.gameObject.SetActive(true);
            ut.InitPanel(designerMyHomeP, 0, 1);
            ut.panelList.Add(designerMyHomeP.GetChild(0));
        }

        for (int i = 0; i < menuBarP.childCount; i++)
        {
            // A label whose button name equals SelectBtn becomes gold (223,172,63); every other
            // label becomes grey (98,98,98).
            menuBarP.GetChild(i).FindChild("Label").GetComponent<Text>().color = menuBarP.GetChild(i).name == SelectBtn ? new Color32(223, 172, 63, 255) : new Color32(98, 98, 98, 255);
        }

        // Runs after the other panels are deactivated, so their assets can be released.
        Resources.UnloadUnusedAssets();
    }

    void TSB__onServerBridge_NetworkBecameOk()
    {
        ApplicationUiTool.Singleton.ShowTip("网络恢复", AlertViewDuration.Short);

    }

    void TSB__onServerBridge_NetworkNotOk()
    {
        ApplicationUiTool.Singleton.ShowTip("网络出错", AlertViewDuration.Short);
    }

}
