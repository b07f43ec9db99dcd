// Host verbs of the app's screens (area F): the UI type that the first scene sets on the bridge, the screens that the app's
// scenes hold (the Unity-UI shell, the 3D scene's HUD, the product viewer, the home pages, the guide), the prefabs that the
// project's Resources hold for them, and the user's input on them (toggles, typed fields, dropdowns, scroll views).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Assets.Scripts.UI.Manager;
using MideNex;
using Oblavel;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static partial class Program
{
    /// <summary>
    /// Spec for ScBuild, built under AppCanvas/LoginPanel. Each trimmed line is "path:Type,Type",
    /// relative to the panel. A line with no colon only makes the object. The verbatim string
    /// starts with a line break, so its first line is empty and skipped. Two objects named LoginBtn
    /// can coexist because each is looked up under its own parent.
    /// </summary>
    const string ScLogin = @"
        LoginMainP/LoginBtn:Button
        LoginMainP/RegisterDesignerBtn:Button
        LoginBgP/PhoneInputP/PhoneInput:InputField
        LoginBgP/PhoneInputP/NextBtn:Button
        LoginBgP/PasswordInputP/PasswordInput:InputField
        LoginBgP/PasswordInputP/LoginBtn:Button
        LoginBgP/PasswordInputP/PasswordErrorTe:Text
        LoginBgP/PasswordInputP/PhoneShowTe:Text
        LoginBgP/PasswordInputP/ForgetPswBtn:Button
        LoginBgP/RegisterP/NewPasswordInput:InputField
        LoginBgP/RegisterP/AuthCodeInput:InputField
        LoginBgP/RegisterP/AuthCodeInput/ShowTime:Text
        LoginBgP/RegisterP/RegisterBtn:Button
        LoginBgP/RegisterP/RegisterBtn/Text:Text
        LoginBgP/RegisterP/RegainCode:Button
        LoginBgP/RegisterP/RegisterErrorTe:Text
        LoginBgP/RegisterP/PhoneShowTe:Text
        LoginBgP/ChekIdP/Bg/Middle/NameInput:InputField
        LoginBgP/ChekIdP/Bg/Bottom/IdInput:InputField
        LoginBgP/ChekIdP/Bg/Bottom/SubmitBtn:Button";

    /// <summary>
    /// Spec built under DesignerPersonalCenterPanel. Lines that repeat a prefix, such as
    /// PersonalIndentSuperPanel/IndentItem/..., reuse the node the first such line made, since
    /// ScNode finds existing children by name. Line order also sets sibling order: on an empty
    /// panel, PersonalCenterPanel becomes child 0, which ScShell leaves visible.
    /// ",OnBackButtonClickEvent" adds that script next to the Button.
    /// </summary>
    const string ScPersonal = @"
        PersonalCenterPanel/TopBg/PublishBtn:Button
        PersonalCenterPanel/Bg/MyWorksBtn:Button
        PersonalCenterPanel/Bg/InfoBtn:Button
        PersonalCenterPanel/Bg/IndentBtn:Button
        PersonalCenterPanel/Bg/MyAccountBtn:Button
        PersonalCenterPanel/Bg/CouponBtn:Button
        PersonalCenterPanel/Bg/SettingBtn:Button
        PersonalCenterPanel/Bg/Name/HeadImaBg/HeadIma:Image
        PersonalCenterPanel/Bg/Name/Name:Text
        PersonalMyWorksPanel/TopBg/PublishBtn:Button
        PersonalMyWorksPanel/TopBg/BackBtn:Button,OnBackButtonClickEvent
        PersonalMyWorksPanel/MyWorkListGrid/TopIma/HeadImaBg/HeadIma:Image
        PersonalMyWorksPanel/MyWorkListGrid/TopIma/Name:Text
        PersonalDatePanel/Bg/HeadBtn:Button
        PersonalDatePanel/TopBg/BackBtn:Button,OnBackButtonClickEvent
        PersonalDatePanel/Bg/HeadBtn/HeadIma:Image
        PersonalDatePanel/Bg/UserNameBtn:Button
        PersonalDatePanel/Bg/UserNameBtn/Name:Text
        PersonalDatePanel/Bg/CityBtn:Button
        PersonalDatePanel/Bg/CityBtn/CityTe:Text
        PersonalDatePanel/Bg/HouseAddressBtn:Button
        PersonalDatePanel/Bg/HouseAddressBtn/HouseTe:Text
        PersonalDatePanel/ChangeNamePanel/TopBg/SaveBtn:Button
        PersonalDatePanel/ChangeNamePanel/NameInput:InputField
        PersonalDatePanel/ChangeHeadImaPanel/OpenPhotoAlaumBtn:Button
        PersonalDatePanel/ChangeHeadImaPanel/OpenPhotoBtn:Button
        PersonalIndentSuperPanel/TopMenuBg/AllIndentSuperTog:Toggle
        PersonalIndentSuperPanel/TopMenuBg/YetButSuperTog:Toggle
        PersonalIndentSuperPanel/TopMenuBg/WaitBuySuperTog:Toggle
        PersonalIndentSuperPanel/TopMenuBg/RefundSuperTog:Toggle
        PersonalIndentSuperPanel/TopMenuBg/YetEndSuperTog:Toggle
        PersonalIndentSuperPanel/IndentItem/SelectTog:Toggle
        PersonalIndentSuperPanel/IndentItem/ShowIma:Image
        PersonalIndentSuperPanel/IndentItem/Name:Text
        PersonalIndentSuperPanel/IndentItem/Price:Text
        PersonalIndentSuperPanel/IndentItem/Title:Text
        PersonalIndentSuperPanel/IndentItem/ShowColor:Image
        PersonalIndentSuperPanel/IndentItem/State/Text:Text
        PersonalIndentSuperPanel/NullIndentItem
        PersonalIndentSuperPanel/ReceiveAddressItem/SelectTog:Toggle
        PersonalIndentSuperPanel/ReceiveAddressItem/Name:Text
        PersonalIndentSuperPanel/ReceiveAddressItem/PhoneNumber:Text
        PersonalIndentSuperPanel/ReceiveAddressItem/Address:Text
        PersonalIndentSuperPanel/ReceiveAddressItem/EditBtn:Button
        PersonalIndentSuperPanel/ReceiveAddressItem/DelegeteBtn:Button
        PersonalIndentSuperPanel/NullReceiveAddressItem
        PersonalIndentSuperPanel/AllIndentSV/Grid
        PersonalIndentSuperPanel/WaitBuySV/Grid
        PersonalIndentSuperPanel/WaitBuySV/NowBuyBtn:Button
        PersonalIndentSuperPanel/YetBuySV/Grid
        PersonalIndentSuperPanel/RefundSV/Grid
        PersonalIndentSuperPanel/YetEndSV/Grid
        PersonalIndentSuperPanel/NowBuyP/Grid/Info/AddAddress/Text:Text
        PersonalIndentSuperPanel/NowBuyP/Grid/Info/AddAddress/Button:Button
        PersonalIndentSuperPanel/NowBuyP/ComfirmBtn:Button
        PersonalIndentSuperPanel/SelectAcceptAddressP/Grid
        PersonalIndentSuperPanel/SelectAcceptAddressP/TopBg/AddNewAddressBtn:Button
        PersonalIndentSuperPanel/EditAcceptAddressP/NameInput:InputField
        PersonalIndentSuperPanel/EditAcceptAddressP/PhoneInput:InputField
        PersonalIndentSuperPanel/EditAcceptAddressP/CityInput:InputField
        PersonalIndentSuperPanel/EditAcceptAddressP/AddressInput:InputField
        PersonalIndentSuperPanel/EditAcceptAddressP/TopBg/SaveBtn:Button
        PersonalMyAccountPanel/Bg/WithdrawDepositBtn:Button
        PersonalMyAccountPanel/TopBg
        PersonalMyAccountPanel/Bg/SeeBillBtn:Button
        PersonalMyAccountPanel/Bg/IdentityAuthenticationBtn:Button
        PersonalMyAccountPanel/Bg/IdentityAuthenticationBtn/Value:Text
        PersonalMyAccountPanel/Bg/AccountBalanceBtn/Value:Text
        PersonalMyAccountPanel/Bg/AccumulatedIncomeBtn/Value:Text
        PersonalMyAccountPanel/WithdrawDepositPanel/Bg/NextBtn:Button
        PersonalMyAccountPanel/WithdrawDepositPanel/TopBg
        PersonalMyAccountPanel/WithdrawDepositPanel/SurePwInputPanel
        PersonalMyAccountPanel/SeeCheckPanel/Bg/CheckItem:Button
        PersonalMyAccountPanel/CheckDetailsPanel/Bg/LogisticsInfoBtn:Button
        PersonalMyAccountPanel/LogisticsDetailsPanel
        PersonalMyAccountPanel/MyAccounIdCheekP
        PersonalCouponPanel/Bg/DetailsBtn:Button
        PersonalCouponPanel/Bg/InviteFriendsBtn:Button
        PersonalCouponPanel/DetailsPanel
        PersonalSettingPanel/Bg/ReceiveInformTog:Toggle
        PersonalSettingPanel/Bg/ReceiptPushTog:Toggle
        PersonalSettingPanel/Bg/IsAutoLoginTog:Toggle
        PersonalSettingPanel/Bg/ClearCacheBtn:Button
        PersonalSettingPanel/Bg/CoupleBackBtn:Button
        PersonalSettingPanel/Bg/ConnectionServiceBtn:Button
        PersonalSettingPanel/Bg/AboutBtn:Button
        PersonalSettingPanel/Bg/VisionsBtn:Button
        PersonalSettingPanel/Bg/QuitCurrentIdBtn:Button
        PersonalSettingPanel/FeedBackPanel
        PersonalSettingPanel/ConnectionP/PhoneQueryBtn:Button
        PersonalSettingPanel/ConnectionP/ConnectionPopup
        PersonalPublishPanel/MainP/ButtonBg/YetSceneBtn:Button
        PersonalPublishPanel/MainP/ButtonBg/NewSceneBtn:Button
        PersonalPublishPanel/PublishOneP
        PersonalPublishPanel/PublishTwoP
        PersonalPublishPanel/PublishThreeP
        PersonalPublishPanel/PublishFourP
        PersonalPublishPanel/SceneListP/Grid
        PersonalPublishPanel/EditPublishCenterP/TopBg/EditFinishPublishBtn:Button
        PersonalPublishPanel/EditPublishCenterP/Grid/WorkItem/StyleDropdown:Dropdown
        PersonalPublishPanel/EditPublishCenterP/Grid/WorkItem/AreaDropdown:Dropdown
        PersonalPublishPanel/EditPublishCenterP/Grid/WorkItem/PriceDropdown:Dropdown
        PersonalPublishPanel/EditPublishCenterP/Grid/WorkItem/DesInput:InputField
        PersonalPublishPanel/EditPublishCenterP/Grid/WorkItem/ShowIma:Image,Button
        PersonalIndentSuperPanel/NowBuyP/TopBg/BackBtn:Button,OnBackButtonClickEvent
        PersonalIndentSuperPanel/SelectAcceptAddressP/TopBg/BackBtn:Button,OnBackButtonClickEvent
        PersonalIndentSuperPanel/EditAcceptAddressP/TopBg/BackBtn:Button,OnBackButtonClickEvent
        PersonalMyAccountPanel/TopBg/BackBtn:Button,OnBackButtonClickEvent
        PersonalCouponPanel/TopBg/BackBtn:Button,OnBackButtonClickEvent
        PersonalSettingPanel/TopBg/BackBtn:Button,OnBackButtonClickEvent
        PersonalIndentSuperPanel/TopBg/BackBtn:Button,OnBackButtonClickEvent";

    /// <summary>
    /// Spec built under AppCanvas/MessagePanel. The line "MessageChatPanel:ScrollRect" puts the
    /// ScrollRect on the chat panel itself. MessageMainPanel is made first, and Verb_chatwith later
    /// hands it to ToChat.
    /// </summary>
    const string ScMessage = @"
        MessageMainPanel/Grid
        MessageMainPanel/WithDsrChatItem:Button
        MessageMainPanel/WithDsrChatItem/Name:Text
        MessageMainPanel/WithDsrChatItem/LastMsg:Text
        MessageChatPanel:ScrollRect
        MessageChatPanel/TopBg/Name:Text
        MessageChatPanel/TopBg/BackBtn:Button,OnBackButtonClickEvent
        MessageChatPanel/ChatViewGrid:RectTransform
        MessageChatPanel/ChatViewGrid/TopDesignerInfo/HeadImaMask/HeadIma:Image
        MessageChatPanel/MessageInput:InputField
        MessageChatPanel/MessageInput/SendBtn:Button";

    /// <summary>
    /// Spec built under AppCanvas/CollectPanel. ScShell later adds CollectWorksItemUI to WorksItem
    /// and CollectPanelManager to the panel itself.
    /// </summary>
    const string ScCollect = @"
        Grid
        WorksItem/ShowIma:Image
        WorksItem/Designer:Text
        WorksItem/CollectAndSeeNum:Text
        WorksItem/DeleteBtn:Button";

    // The prefabs that Resources/UIPrefabs holds for the screens (rows, tiles, chat bubbles, the city chooser).
    static readonly string[][] ScPrefabs =
    {
        new[] { "UIPrefabs/MyWorkPublishFinishItemUI", "ShowIma:Image\nTime:Text\nDes:Text", "Button", "MyWorksPublishItemUI" },
        new[] { "UIPrefabs/SceneListItemUI", "DesigneWorkTe:Text\nSaveTimeTe:Text\nPublishBtn:Button\nTo3DSceneBtn:Button", "SceneListItemUI" },
        new[] { "UIPrefabs/EditPublishCenterChildItemUI", "DesInput:InputField\nChildNameInput:InputField\nShowIma:Image,Button", "EditPublishCenterChildItemUI" },
        new[] { "UIPrefabs/ChatMyTextItemUI", "HeadImaMask:Image\nMessageBg:RectTransform\nMessageBg/Text:Text,ContentSizeFitter", "LayoutElement" },
        new[] { "UIPrefabs/ChatOppositeTextItemUI", "HeadImaMask:Image\nMessageBg:RectTransform\nMessageBg/Text:Text,ContentSizeFitter", "LayoutElement" },
    };

    /// <summary>
    /// Spec built under UIRoot/UICamera/Scene3D while that object is inactive. Paths may hold
    /// spaces ("Scroll View") because ScBuild splits only on line breaks. ScWire splits on spaces,
    /// so the replace list is wired by hand in ScReplaceAndQuickGo. Names are used exactly as
    /// written.
    /// </summary>
    const string ScScene3D = @"
        ShuiYin
        TipMessage/Text:Text
        TipMessage/Image:RectTransform
        HUDButton/Hud:Button,HUDDrag
        HUDButton/HudBtn:CanvasGroup,HorizontalLayoutGroup
        HUDButton/HudBtn/Init:RectTransform,Button
        HUDButton/HudBtn/QuickGo:RectTransform,Button
        HUDButton/HudBtn/Save:RectTransform,Button
        HUDButton/HudBtn/Share360:RectTransform,Button
        HUDButton/HudBtn/Inscene:RectTransform,Button
        HUDButton/HudBtn/jiesuan:RectTransform,Button
        HUDButton/HudBtn/Help:RectTransform,Button
        HUDButton/HudBtn/jietu:RectTransform,Button
        HUDButton/HudBtn/Exit:RectTransform,Button
        ViewMode/quanjing:Button
        ViewMode/manyou:Button
        ViewMode/VR:Button
        EditorTool:RectTransform
        EditorTool/Remove:Button
        EditorTool/Replace:Button
        EditorTool/Add:Button
        EditorTool/Comment:Button
        EditorTool/Comment/Text:Text
        EditorTool/Detail:Button
        EditorTool/combine:Button
        EditorTool/un-combine:Button
        EditorTool/size:Button
        EditorTool/OneKeyLayout:Button
        MsgBox/UpText:Text
        MsgBox/Close:Button
        MsgBox/Scroller/Grid:RectTransform
        MsgBox/DownInputField/InputField:InputField
        MsgBox/DownInputField/Send:Button
        SaveProjectTip/SuccessOrError/success
        SaveProjectTip/SuccessOrError/error
        SaveProjectTip/SuccessOrError/noEditor
        SaveProjectTip/InputNewProjectName/ProjectText:InputField
        SaveProjectTip/InputNewProjectName/Sure:Button
        SaveProjectTip/NewOrOverRideProject/New:Button
        ShareChoose/Space_0:Button
        ShareChoose/Space_1:Button
        SharePlatForm/Platform_0:Button
        SharePlatForm/Platform_1:Button
        HelpUI/0:RectTransform
        HelpUI/0/Close:Button
        HelpUI/1:RectTransform
        HelpUI/2:RectTransform
        HelpUI/3:RectTransform
        HelpUI/4:RectTransform
        ReplaceUI:RectTransform
        ReplaceUI/Title/Furniture/Text:Text
        ReplaceUI/Scroll View:ScrollRect,RectTransform
        ReplaceUI/Scroll View/Scrollbar Vertical:Scrollbar
        ReplaceUI/Scroll View/Viewport:RectTransform
        ReplaceUI/Scroll View/Viewport/Content:RectTransform
        ReplaceUI/Scroll View/Viewport/Item:Button
        ReplaceUI/Scroll View/Viewport/Item/Text:Text
        ReplaceUI/Scroll View/Viewport/Item/Image:Image
        QuickGoUI/Scroll View/Viewport/Content
        QuickGoUI/Scroll View/Viewport/Item:Button
        QuickGoUI/Scroll View/Viewport/Item/Text:Text
        QuickGoUI/Scroll View/Viewport/Item/Image:Image
        JieSuanUI/0:RectTransform
        JieSuanUI/0/jiesuan/总价:Text
        JieSuanUI/0/jiesuan/AddCart:Button
        JieSuanUI/0/Scrollbar:Scrollbar
        JieSuanUI/1:RectTransform
        JieSuanUI/1/jiesuan/总价:Text
        JieSuanUI/1/Top/Title:Text
        JieSuanUI/2:RectTransform
        JieSuanUI/2/GoTo:Button
        JieSuanUI/Templates/Room/Quantity:Text
        JieSuanUI/Templates/Room/Price:Text
        JieSuanUI/Templates/Room/House:Text
        JieSuanUI/Templates/Room/Pic:Image
        JieSuanUI/Templates/Room/DetailBtn:Button
        JieSuanUI/Templates/Goods/Name:Text
        JieSuanUI/Templates/Goods/Classify:Text
        JieSuanUI/Templates/Goods/Brand:Text
        JieSuanUI/Templates/Goods/Price:Text
        JieSuanUI/Templates/Goods/Picture:Image
        JieSuanUI/0/Scroller:EnhancedScroller
        JieSuanUI/1/Scroller:EnhancedScroller
        RotationUICircle/rotation_angle:Text
        RotationUICircle/rotation_image
        OpenDoor:Button";

    /// <summary>
    /// Spec built under UIRoot/UICamera/AddEntity. Button2 and the other app types are resolved by
    /// ScType. The Templates subtree is hidden only after all scripts have been added in ScHud.
    /// </summary>
    const string ScAddEntity = @"
        Mask
        InstanceGameObject:RectTransform
        Tree:RectTransform
        Tree/MainButton:RectTransform,GridLayoutGroup
        Tree/MainButton/Furniture:Button,Image
        Tree/MainButton/Furniture/icon:Image
        Tree/MainButton/Furniture/Text:Text
        Tree/MainButton/Brand:Button,Image
        Tree/MainButton/Brand/icon:Image
        Tree/MainButton/Brand/Text:Text
        Tree/MainButton/Collect:Button,Image
        Tree/MainButton/Collect/icon:Image
        Tree/MainButton/Collect/Text:Text
        Tree/SpaceName/Text:Text
        Tree/SpaceName/Image:Button
        Tree/SpaceName/Image/pic:Image
        Tree/NamePanel_Goods/BG:RectTransform
        Tree/NamePanel_Goods/BG/Grid
        Tree/TexturePanel_Goods:ScrollRect,RectTransform
        Tree/TexturePanel_Goods/TextureBG:RectTransform
        Tree/NamePanel_Collect/BG:RectTransform
        Tree/NamePanel_Collect/BG/Grid
        Tree/TexturePanel_Collect:ScrollRect,RectTransform
        Tree/TexturePanel_Collect/TextureBG:RectTransform
        Tree/NamePanel_AB/BG:RectTransform
        Tree/NamePanel_AB/BG/Grid
        Tree/NamePanel_AB/Finish:RectTransform
        Tree/TexturePanel_AB:ScrollRect,RectTransform
        Tree/TexturePanel_AB/TextureBG:RectTransform
        Tree/NamePanel_Brand/BG:RectTransform
        Tree/NamePanel_Brand/BG/Grid
        Tree/TexturePanel_Brand:ScrollRect,RectTransform
        Tree/TexturePanel_Brand/TextureBG:RectTransform
        Tree/PicPanel_Brand/Grid:RectTransform
        Templates/RButton:Button2
        Templates/RButton/Name:Text
        Templates/RButton/Line
        Templates/RButton/Color
        Templates/CNButton:Button2
        Templates/CNButton/Text:Text";

    /// <summary>
    /// Spec built under UIManagerController/UICamera while it is inactive. Each view's ButtonPre is
    /// the template that ScShowroom hides before adding the view's script.
    /// </summary>
    const string ScShow = @"
        start
        Cancvas_SingleShow:PanelBase
        Cancvas_SingleShow/GroupView/ButtonPre:Button,GroupButton
        Cancvas_SingleShow/GroupView/ButtonPre/Text:Text
        Cancvas_SingleShow/GroupView/Grid
        Cancvas_SingleShow/DateView/ButtonPre:Button,DateButton
        Cancvas_SingleShow/DateView/ButtonPre/Text:Text
        Cancvas_SingleShow/DateView/Grid
        Cancvas_SingleShow/EquipView/ButtonPre:Button,EquipButton
        Cancvas_SingleShow/EquipView/ButtonPre/Text:Text
        Cancvas_SingleShow/EquipView/ButtonPre/Image/ShowIma:Image
        Cancvas_SingleShow/EquipView/Grid
        Cancvas_SingleShow/ProductInfoBg/ProductNameTe:Text
        Cancvas_SingleShow/ProductInfoBg/BrandTe:Text
        Cancvas_SingleShow/ProductInfoBg/MaterialTe:Text
        Cancvas_SingleShow/ProductInfoBg/WeightTe:Text
        Cancvas_SingleShow/ProductInfoBg/SizeTe:Text
        Cancvas_SingleShow/ProductInfoBg/StyleTe:Text
        Cancvas_SingleShow/ProductInfoBg/ColorTe:Text
        Cancvas_SingleShow/ProductInfoBg/UserByTe:Text
        Cancvas_SingleShow/SingleViewBackBtn:Button
        Cancvas_SingleShow/ProductDetailsBtn:Button
        Cancvas_SingleShow/AddToShoppingCartBtn:Button
        Cancvas_SingleShow/CollectTog:Button";

    // The cells of each recycled grid of the HUD.
    public const int ScCells = 6;

    // ui unity|native: the UI the app runs with, as the first scene sets it on the bridge (its serialized _usingUIType); with
    // the Unity UI, also the screens that scene holds: the 3D scene with its HUD (scene3d) and the app's shell under
    // AppCanvas, with the prefabs its screens load.
    static void Verb_ui(string args)
    {
        // Only the exact word "unity", after trimming, selects UnityUI. Empty input, "Unity" or
        // anything else selects NativeUI.
        AppUIType type = args.Trim() == "unity" ? AppUIType.UnityUI : AppUIType.NativeUI;
        // The field is non-public, so it is written by reflection on the bridge's singleton.
        // FieldInfo.SetValue changes only this field and runs none of the bridge's own code.
        typeof(TbServerBridge).GetField("_usingUIType", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(TbServerBridge.Singleton, type);
        if (type == AppUIType.UnityUI)
        {
            // The 3D scene and its HUD are placed before the shell. Only the Unity UI gets any
            // screens built; NativeUI just sets the field.
            Verb_scene3d("");
            ScShell();
        }
        // Prints the enum name, "UnityUI" or "NativeUI".
        Console.WriteLine("[player] ui " + type);
    }

    // The shell: the menu bar and its tabs, login and registration, the personal centre with its pages, messages and
    // favourites, each with its controller as the scene holds it (Awake and Start run as on the scene's load).
    static void ScShell()
    {
        // Fills the Resources prefabs before any screen or controller below is added, so a
        // controller that loads one gets the built asset.
        ScResourcePrefabs();
        // ScenePlace returns the GameObject at that path; all shell panels hang under it.
        Transform root = ScenePlace("AppCanvas").transform;
        Transform login = ScBuild(root, "LoginPanel", ScLogin);
        Transform message = ScBuild(root, "MessagePanel", ScMessage);
        Transform bar = ScenePlace("AppCanvas/MenuBarPanel").transform;
        // Each of the four tabs gets a Toggle, a Text child named Label, and MainMenuBarBtn on
        // itself, in that order.
        foreach (string tab in new[] { "DesignMyHomeBtn", "MessageBtn", "PersonalCenterBtn", "CollectBtn" })
        {
            ScBuild(bar, tab, ":Toggle\nLabel:Text\n:MainMenuBarBtn");
        }
        Transform personal = ScBuild(root, "DesignerPersonalCenterPanel", ScPersonal);
        Transform collect = ScBuild(root, "CollectPanel", ScCollect);
        // Only the object at this path matters here; the return value is dropped. Verb_homepages
        // fetches it again to fill the home pages.
        ScenePlace("AppCanvas/DesignMyHomePanel/Main");
        // Starts at 1, so child 0 stays active. When DesignerPersonalCenterPanel starts empty,
        // that child is PersonalCenterPanel, made by the first line of ScPersonal.
        // PersonalMyWorksPanel at index 1 and every later page start hidden.
        for (int i = 1; i < personal.childCount; i++)
        {
            personal.GetChild(i).gameObject.SetActive(false);
        }
        // PersonalSettingPanel was just hidden by the loop, so OnToggleChangeEvent does not wake
        // when added. The onStatuGo and offStatuGo fields set on the next two lines are therefore
        // in place before its Awake, which runs when the page is first shown.
        OnToggleChangeEvent push = ScBuild(personal, "PersonalSettingPanel/Bg/ReceiptPushTog", "On\nOff\n:OnToggleChangeEvent").GetComponent<OnToggleChangeEvent>();
        push.onStatuGo = push.transform.Find("On").gameObject;
        push.offStatuGo = push.transform.Find("Off").gameObject;
        // The row templates get their row scripts while their pages are inactive. Their Awake
        // waits until the page is shown.
        ScBuild(personal, "PersonalIndentSuperPanel/IndentItem", ":IndentItemUI");
        ScBuild(personal, "PersonalIndentSuperPanel/ReceiveAddressItem", ":ReceiveAddressItemUI");
        ScBuild(personal, "PersonalPublishPanel/EditPublishCenterP/Grid/WorkItem", ":EditPublishCenterItemUI");
        ScBuild(collect, "WorksItem", ":CollectWorksItemUI");
        // Five controllers go on AppCanvas in the order written. On an active canvas, each Awake
        // runs as it is added, so ResourcesManager, DataSave and PlayerInfo exist before
        // MyAppController and PersonalCenterPanelManager wake.
        ScBuild(root, "", ":ResourcesManager\n:DataSave\n:PlayerInfo\n:MyAppController\n:PersonalCenterPanelManager");
        // Each panel's controller is added only after that panel's whole subtree exists, so the
        // controller's Awake can find its children.
        ScBuild(login, "", ":LoginPanelContoller");
        ScBuild(message, "", ":MessagePanelManager");
        ScBuild(collect, "", ":CollectPanelManager");
        // Calls ScResourcePrefabs a second time. Its childCount guard makes the second pass leave
        // already-built prefabs alone.
        ScCityChooser();
        // Keeps AppCanvas and everything under it when another scene loads.
        Object.DontDestroyOnLoad(root.gameObject);
    }

    // The prefabs the project's Resources hold for the screens (Resources.Load gives each the same placeholder for the run);
    // the rows and bubbles are held inactive so that the asset itself never wakes (the app shows each copy it adds).
    static void ScResourcePrefabs()
    {
        // Row layout: [0] is the Resources path, [1] is the child spec, and [2] onward are
        // components for the prefab's root. For example, MyWorkPublishFinishItemUI gets Button and
        // then MyWorksPublishItemUI.
        foreach (string[] prefab in ScPrefabs)
        {
            // The cast assumes the asset is a GameObject.
            Transform t = ((GameObject)Resources.Load(prefab[0])).transform;
            // A prefab that already has children was built on an earlier call and is skipped.
            // Verb_ui, ScCityChooser and ScHud can all call this method without building twice.
            if (t.childCount == 0)
            {
                // Deactivation comes before any component is added, so no Awake or OnEnable runs
                // on the asset itself.
                t.gameObject.SetActive(false);
                ScBuild(t, "", prefab[1]);
                // Starts at 2 because slots 0 and 1 hold the path and the child spec. The chat
                // bubbles have one extra slot, so they get only LayoutElement.
                for (int i = 2; i < prefab.Length; i++)
                {
                    ScBuild(t, "", ":" + prefab[i]);
                }
            }
        }
        // Both city chooser prefabs get the same tree.
        foreach (string chooser in new[] { "UIPrefabs/ChangeCityPanelNew", "UIPrefabs/ChangeCityPanelNew_Heng" })
        {
            Transform t = ((GameObject)Resources.Load(chooser)).transform;
            if (t.childCount == 0)
            {
                // The grid holds a ToggleGroup, and ScBuild returns the grid node, so the rows
                // below go under it.
                Transform grid = ScBuild(t, "ScrollView/Grid", ":ToggleGroup,RectTransform");
                // An empty spec only makes the Mask object.
                ScBuild(t, "Mask", "");
                // Makes four rows, Row0 to Row3. Each has a Toggle, an AddressTe text and the
                // Choose_City_ItemBtn script.
                for (int i = 0; i < 4; i++)
                {
                    ScBuild(grid, "Row" + i, ":Toggle\nAddressTe:Text\n:Choose_City_ItemBtn");
                }
                // The grid script is switched off right after being added, so its Start and Update
                // wait until something enables it.
                grid.gameObject.AddComponent<GridAndLoop_Choose_City>().enabled = false;
            }
        }
    }

    // The city chooser (Choose_City, reached through GetInstance) and the prefab loader it uses, as the first scene holds them.
    static void ScCityChooser()
    {
        // Builds the prefabs first, so they exist even when the chooser is made from ScHud without
        // ScShell.
        ScResourcePrefabs();
        // Adds Choose_City only while GetInstance reports none. ScShell and ScHud both reach here,
        // and the check keeps the second call from adding another chooser.
        if (Choose_City.GetInstance() == null)
        {
            SceneAdd<Choose_City>(ScenePlace("UIRoot/ChooseCity"));
        }
        // ScShell adds a ResourcesManager to AppCanvas before it calls here. A second one goes on
        // UIRoot/ChooseCity only while the static instance is still null.
        if (ResourcesManager.instance == null)
        {
            SceneAdd<ResourcesManager>(ScenePlace("UIRoot/ChooseCity"));
        }
    }

    // The 3D scene's HUD under UIRoot/UICamera as its scene holds it (placed by scene3d), each button wired to the method its
    // inspector names: Scene3D (HUD bar with its HUDAnimator, view mode, edit toolbar with EditorTool, comment box with its
    // grid and list, save dialog, share choice, help pages, replace list, quick-go list, settlement lists, rotation dial,
    // open-door and wall/curtain cancel buttons), the design panel's load button, the special-layer overlay (Special3D), the
    // add-furniture panel (AddEntity with its tree, the side bar in it, grids and cells, its drag handler, MainLogic and its
    // button templates, AddEntityManager), the product details panel, the touch pad and the joysticks, the city chooser. The
    // Scene3D panel and the details panel wake in ScHudWake, once the UIManagerController that registers them is made.
    static void ScHud()
    {
        Transform ui = ScenePlace("UIRoot/UICamera").transform;
        ScCityChooser();
        // Builds the add-furniture tree from ScAddEntity, then fills its five grids with cells.
        Transform add = ScBuild(ui, "AddEntity", ScAddEntity);
        // Each grid pairs a cell script with a grid script. Goods, collect and brand-goods use
        // DragInstanceButton cells; the AB panel uses ShowColorMatButton; the brand picture grid
        // uses BrandPic.
        ScGrid<DragInstanceButton, GridAndLoopOnGoods>(add, "Tree/TexturePanel_Goods/TextureBG");
        ScGrid<DragInstanceButton, GridAndLoopOnCollect>(add, "Tree/TexturePanel_Collect/TextureBG");
        ScGrid<DragInstanceButton, GridAndLoopOnBrandGoods>(add, "Tree/TexturePanel_Brand/TextureBG");
        ScGrid<ShowColorMatButton, GridAndLoopOnAB>(add, "Tree/TexturePanel_AB/TextureBG");
        ScGrid<BrandPic, GridAndLoopOnBrand>(add, "Tree/PicPanel_Brand/Grid");
        // With an empty path, ScBuild returns AddEntity itself. The animator, the drag handler,
        // the side bar controller and the panel scripts are added only after the grids and cells
        // exist.
        add = ScBuild(add, "", "Tree:TreeAnimator\nTree/TexturePanel_Goods:ScrollViewDrag\nTree/MainButton:SideBarMenuButtonController\n:Canvas\n:AddEntity\n:AddEntityManager");
        // The templates are hidden once the scripts are on. Their objects stay reachable through
        // Find for MainLogic's fields.
        add.Find("Templates").gameObject.SetActive(false);
        // MainLogic is added on its own line so its component can be fetched. It is enabled
        // explicitly, and its two template fields are set right after.
        MainLogic logic = ScBuild(add, "", ":MainLogic").GetComponent<MainLogic>();
        logic.enabled = true;
        logic.Inst_RButton = add.Find("Templates/RButton").gameObject;
        logic.Inst_CNButton = add.Find("Templates/CNButton").gameObject;
        // The listener target is whatever SideBarMenuButtonController.Instance holds after the
        // controller was added on Tree/MainButton above.
        SideBarMenuButtonController bar = SideBarMenuButtonController.Instance;
        foreach (string tab in new[] { "Furniture", "Brand", "Collect" })
        {
            // Each side-bar tab calls ClickButton with its own transform as the argument. For
            // example, Tree/MainButton/Brand passes Tree/MainButton/Brand.
            add.Find("Tree/MainButton/" + tab).GetComponent<Button>().onClick.AddPersistentListener(bar, "ClickButton", add.Find("Tree/MainButton/" + tab));
        }

        // The panels below wake once the UIManagerController that registers them is made (their events outlive its Awake).
        Transform scene = ScenePlace("UIRoot/UICamera/Scene3D").transform;
        // Scene3D is deactivated before anything is built under it. None of the scripts below
        // wakes until ScHudWake activates it, after every field and listener is set.
        scene.gameObject.SetActive(false);
        ScBuild(scene, "", ScScene3D);
        // Builds the comment box cells and lists, then the settlement panel, before the Scene3D
        // script is added.
        ScHudCells(scene);
        ScJieSuan(scene.Find("JieSuanUI"));
        // Adds the canvas, the raycaster, HUDAnimator on HUDButton and EditorTool on its toolbar.
        // It also makes the EditorTool/Copy drag button, which is not in ScScene3D.
        scene = ScBuild(scene, "", ":Canvas\n:GraphicRaycaster\nHUDButton:HUDAnimator\nEditorTool:EditorTool\nEditorTool/Copy:RectTransform,Image,DragCopyButton");
        // Makes a slider child under the dial, holding a Slider and a RotationSlider.
        ScBuild(scene, "RotationUICircle", ":RotationUICircle\nslider:Slider,RotationSlider");
        Slider slider = scene.Find("RotationUICircle/slider").GetComponent<Slider>();
        // minValue stays at Slider's default of 0, so the dial's slider runs from 0 to 24.
        slider.maxValue = 24f;
        RotationSlider angle = slider.GetComponent<RotationSlider>();
        // The new value is dropped: each change calls SliderValueChange with no argument.
        slider.onValueChanged.AddListener(v => angle.SliderValueChange());
        ScBuild(scene, "OpenDoor", ":DoorLogic");
        // The OpenDoor button calls DoorLogic.OpenDoor on the same object.
        scene.Find("OpenDoor").GetComponent<Button>().onClick.AddPersistentListener(scene.Find("OpenDoor").GetComponent<DoorLogic>(), "OpenDoor");
        foreach (string cancel in new[] { "WallCancelSelectBtn", "CurtainSelectBtn" })
        {
            // Both cancel buttons get a Slider child whose value starts at 1.
            ScBuild(scene, cancel, ":Button\nSlider:Slider").Find("Slider").GetComponent<Slider>().value = 1f;
        }
        ScReplaceAndQuickGo(scene);
        // The Scene3D script is added only after its whole tree exists, and before the wiring that
        // needs it as the target.
        ScBuild(scene, "", ":Scene3D");
        // These items have two parts each, so every button calls its Scene3D method with no
        // argument.
        ScWire(scene.GetComponent<Scene3D>(), scene, "HUDButton/HudBtn/Init:InitPosAndRot HUDButton/HudBtn/Save:SaveProject HUDButton/HudBtn/Share360:Share360 "
            + "HUDButton/HudBtn/Inscene:LoadInMyHome HUDButton/HudBtn/jiesuan:JieSuanBtn HUDButton/HudBtn/Help:Help HUDButton/HudBtn/jietu:ScreenShot "
            + "HUDButton/HudBtn/Exit:Exit3DScene ViewMode/quanjing:quanjing ViewMode/manyou:manyou ViewMode/VR:ConvertVirtual SaveProjectTip/InputNewProjectName/Sure:SaveNewProject "
            + "JieSuanUI/0/jiesuan/AddCart:AddAllShoppingCart JieSuanUI/2/GoTo:GoToJieSuan");
        // These items carry a third part. "ShareChoose/Space_0:Share360Choose:ShareChoose/Space_0"
        // resolves its last part under Scene3D, so the button passes its own GameObject. "true"
        // passes a bool to SaveView.
        ScWire(scene.GetComponent<Scene3D>(), scene, "ShareChoose/Space_0:Share360Choose:ShareChoose/Space_0 ShareChoose/Space_1:Share360Choose:ShareChoose/Space_1 "
            + "SharePlatForm/Platform_0:SelectionPlatform:SharePlatForm/Platform_0 SharePlatForm/Platform_1:SelectionPlatform:SharePlatForm/Platform_1 "
            + "SaveProjectTip/NewOrOverRideProject/New:SaveView:true");
        // Makes four help buttons, HelpUI/0/Btn1 to Btn4, which call OnDetalBtnClick with 1 to 4.
        for (int i = 1; i < 5; i++)
        {
            Transform detail = ScBuild(scene, "HelpUI/0/Btn" + i, ":Button");
            detail.GetComponent<Button>().onClick.AddPersistentListener(scene.GetComponent<Scene3D>(), "OnDetalBtnClick", i);
        }
        // The toolbar buttons call EditorTool methods, and the comment box's send button is also
        // wired to EditorTool.AddComment.
        ScWire(scene.Find("EditorTool").GetComponent<EditorTool>(), scene, "EditorTool/Remove:RemoveBtn EditorTool/Replace:ReplaceBtn EditorTool/Add:AddBtn "
            + "EditorTool/Comment:Comment EditorTool/Detail:DetailBtn EditorTool/combine:JoinCombine EditorTool/un-combine:UnCombine EditorTool/size:SizeBtnClick "
            + "EditorTool/OneKeyLayout:OneKeyLayout MsgBox/DownInputField/Send:AddComment");
        // The Hud button toggles the button bar through HUDAnimator.ShowOrHide.
        scene.Find("HUDButton/Hud").GetComponent<Button>().onClick.AddPersistentListener(scene.Find("HUDButton").GetComponent<HUDAnimator>(), "ShowOrHide");
        // QuickGo needs no method of its own: the button activates QuickGoUI directly.
        scene.Find("HUDButton/HudBtn/QuickGo").GetComponent<Button>().onClick.AddPersistentListener(scene.Find("QuickGoUI").gameObject, "SetActive", true);
        // Each item is "button path:panel path". For example, "MsgBox/Close:MsgBox" makes
        // MsgBox/Close hide MsgBox.
        foreach (string close in new[] { "MsgBox/Close:MsgBox", "HelpUI/0/Close:HelpUI" })
        {
            scene.Find(close.Split(':')[0]).GetComponent<Button>().onClick.AddPersistentListener(scene.Find(close.Split(':')[1]).gameObject, "SetActive", false);
        }
        // The dialogs, lists and most toolbar buttons start hidden, so they stay hidden when
        // ScHudWake activates Scene3D.
        foreach (string hidden in new[] { "TipMessage", "SaveProjectTip", "SaveProjectTip/InputNewProjectName", "SaveProjectTip/NewOrOverRideProject",
            "SaveProjectTip/SuccessOrError/success", "SaveProjectTip/SuccessOrError/error", "SaveProjectTip/SuccessOrError/noEditor", "ShareChoose",
            "SharePlatForm", "HelpUI", "JieSuanUI", "MsgBox", "ReplaceUI", "QuickGoUI", "RotationUICircle", "OpenDoor", "EditorTool/Remove",
            "EditorTool/Replace", "EditorTool/Add", "EditorTool/Comment", "EditorTool/Detail", "EditorTool/combine", "EditorTool/un-combine",
            "EditorTool/size", "EditorTool/OneKeyLayout" })
        {
            scene.Find(hidden).gameObject.SetActive(false);
        }
        // DesignUI gets a LoadBtn whose click calls LoadScene on the DesignUI component that
        // SceneAdd returns.
        Transform design = ScBuild(ui, "DesignUI", "LoadBtn:Button");
        design.Find("LoadBtn").GetComponent<Button>().onClick.AddPersistentListener(SceneAdd<DesignUI>(design.gameObject), "LoadScene");
        // The details panel gets its script first and is then deactivated; ScHudWake activates it
        // again.
        Transform details = ScBuild(ui, "ProductDetails", ":Main_ProductDetails");
        details.gameObject.SetActive(false);
        // Special3D is deactivated before its script is added, so the script does not wake here.
        Transform special = ScBuild(ui, "Special3D", "SpecialLayer");
        special.gameObject.SetActive(false);
        ScBuild(special, "", ":Special3D");
        // The joysticks, the EasyTouch root and the touch pad are made in one pass. The right
        // joystick also carries PlayerAutoControl.
        ScBuild(ui, "", "EasyTouchControls/JoystickRight:ETCJoystick,JoystickrightControl,PlayerAutoControl\n"
            + "EasyTouchControls/JoystickLeftControl:ETCJoystick,JoystickLeftControl\nEasyTouchControls:EasyTouchControls\nTouchPad:AutoControlPlayer");
    }

    // The HUD's panels wake under the new UIManagerController; the showroom on its UI camera and the product viewer.
    static void ScHudWake()
    {
        // Activates the two panels that ScHud left inactive. Their Awake runs now, under the
        // UIManagerController that registers them.
        ScenePlace("UIRoot/UICamera/Scene3D").SetActive(true);
        ScenePlace("UIRoot/UICamera/ProductDetails").SetActive(true);
        ScShowroom();
        ScViewer();
    }

    // The comment box's grid (MsgItemData cells with their inspector fields, recycled by GridAndLoopOnMsgBox) and its list on
    // the scroller (MsgBox.Controller with its cell prefab, and its send button).
    static void ScHudCells(Transform scene)
    {
        // Makes ScCells comment cells, named "0" to "5".
        for (int i = 0; i < ScCells; i++)
        {
            // Scene3D is still inactive here, so each MsgItemData gets its four fields before its
            // Awake can run.
            Transform cell = ScBuild(scene, "MsgBox/Scroller/Grid/" + i, "Name:Text\nComment:Text\nTime:Text\nHead:Image\n:MsgItemData");
            MsgItemData item = cell.GetComponent<MsgItemData>();
            item.UserName = cell.Find("Name").GetComponent<Text>();
            item.UserComment = cell.Find("Comment").GetComponent<Text>();
            item.UserCommentTime = cell.Find("Time").GetComponent<Text>();
            item.UserHead = cell.Find("Head").GetComponent<Image>();
        }
        // The recycling script is added after all six cells exist.
        ScBuild(scene, "MsgBox/Scroller/Grid", ":GridAndLoopOnMsgBox");
        // A second comment list under MsgBox/Lazy, built on an EnhancedScroller, with its own cell
        // template and send button.
        Transform box = ScBuild(scene, "MsgBox/Lazy", "Templates/Cell/Comment:Text,RectTransform\nTemplates/Cell/Name:Text\nTemplates/Cell/Time:Text\n"
            + "Templates/Cell/Head:Image\nScroller:RectTransform,EnhancedScroller\nSend:Button");
        Transform t = box.Find("Templates/Cell");
        // The nested CellView is added with AddComponent<T>. ScType keys types by short name, so a
        // nested CellView could not be told apart from the other nested CellView types.
        Scene3D_MsgBox.MsgBox.CellView view = t.gameObject.AddComponent<Scene3D_MsgBox.MsgBox.CellView>();
        view.UserComment = t.Find("Comment").GetComponent<Text>();
        view.UserName = t.Find("Name").GetComponent<Text>();
        view.UserCommentTime = t.Find("Time").GetComponent<Text>();
        view.UserHead = t.Find("Head").GetComponent<Image>();
        view.textRectTransform = (RectTransform)t.Find("Comment");
        // textBuffer gets an empty RectOffset instead of staying null.
        view.textBuffer = new RectOffset();
        // The template is hidden so that only the scroller's copies of it show.
        box.Find("Templates").gameObject.SetActive(false);
        Scene3D_MsgBox.MsgBox.Controller list = box.Find("Scroller").gameObject.AddComponent<Scene3D_MsgBox.MsgBox.Controller>();
        list.scroller = box.Find("Scroller").GetComponent<EnhancedUI.EnhancedScroller.EnhancedScroller>();
        // The controller takes the CellView component as its prefab, not the GameObject.
        list.cellViewPrefab = view;
        // The Lazy box's send button calls AddDataNew on this controller.
        box.Find("Send").GetComponent<Button>().onClick.AddPersistentListener(list, "AddDataNew");
    }

    // The settlement panel: 0 = rooms (JieSuanMain), 1 = one room's goods (JieSuan_1), 2 = added to the cart; the controllers'
    // inspector fields (scroller, cell prefab, listing panel) set.
    static void ScJieSuan(Transform ui)
    {
        // The room row template: quantity, price, house name, picture and detail button are set
        // into the CellView's fields.
        Transform t = ui.Find("Templates/Room");
        Scene3D_JieSuan.JieSuanMain.CellView room = t.gameObject.AddComponent<Scene3D_JieSuan.JieSuanMain.CellView>();
        room.TotalQuantity = t.Find("Quantity").GetComponent<Text>();
        room.TotalPrice = t.Find("Price").GetComponent<Text>();
        room.HouseName = t.Find("House").GetComponent<Text>();
        room.Pic = t.Find("Pic").GetComponent<Image>();
        room.DetailBtn = t.Find("DetailBtn").GetComponent<Button>();
        // The goods row template for one room's listing.
        t = ui.Find("Templates/Goods");
        Scene3D_JieSuan.JieSuan_1.CellView goods = t.gameObject.AddComponent<Scene3D_JieSuan.JieSuan_1.CellView>();
        goods.ProductName = t.Find("Name").GetComponent<Text>();
        goods.ProductClassify = t.Find("Classify").GetComponent<Text>();
        goods.ProductBrand = t.Find("Brand").GetComponent<Text>();
        goods.ProductPrice = t.Find("Price").GetComponent<Text>();
        goods.ProductPicture = t.Find("Picture").GetComponent<Image>();
        // Both templates are hidden once their CellViews are set up.
        ui.Find("Templates").gameObject.SetActive(false);
        // Page 0's controller gets its scroller, its scrollbar and the room template.
        // FurnitureListing points at page 1, the listing of one room's goods.
        Scene3D_JieSuan.JieSuanMain.Controller main = ui.Find("0/Scroller").gameObject.AddComponent<Scene3D_JieSuan.JieSuanMain.Controller>();
        main.scroller = ui.Find("0/Scroller").GetComponent<EnhancedUI.EnhancedScroller.EnhancedScroller>();
        main.scrollerBar = ui.Find("0/Scrollbar").GetComponent<Scrollbar>();
        main.cellViewPrefab = room;
        main.FurnitureListing = ui.Find("1").gameObject;
        // Page 1's controller has no scrollbar field set, only its scroller and the goods
        // template.
        Scene3D_JieSuan.JieSuan_1.Controller one = ui.Find("1/Scroller").gameObject.AddComponent<Scene3D_JieSuan.JieSuan_1.Controller>();
        one.scroller = ui.Find("1/Scroller").GetComponent<EnhancedUI.EnhancedScroller.EnhancedScroller>();
        one.cellViewPrefab = goods;
    }

    // The replace list (its item template recycled by UIWarpContent on the content, which stretches over the viewport as the
    // viewport over the scroll view) and the quick-go list (its item template copied per room).
    static void ScReplaceAndQuickGo(Transform scene)
    {
        Transform replace = scene.Find("ReplaceUI");
        // Links the vertical scrollbar to the scroll view; the spec only made both objects.
        replace.Find("Scroll View").GetComponent<ScrollRect>().verticalScrollbar = replace.Find("Scroll View/Scrollbar Vertical").GetComponent<Scrollbar>();
        // The item template is hidden, and UIWarpContent takes it as goItemPrefab.
        replace.Find("Scroll View/Viewport/Item").gameObject.SetActive(false);
        UIWarpContent warp = ScBuild(replace, "Scroll View/Viewport/Content", ":UIWarpContent").GetComponent<UIWarpContent>();
        warp.goItemPrefab = replace.Find("Scroll View/Viewport/Item").gameObject;
        ((RectTransform)replace.Find("Scroll View")).sizeDelta = new Vector2(300, 400);
        // Viewport and Content must already be RectTransforms, which the spec gave them, or the
        // foreach cast throws. Full anchors with a zero sizeDelta make each rect fill its parent,
        // so 300 x 400 for the scroll view gives a 300 x 400 viewport and content.
        foreach (RectTransform stretched in new[] { replace.Find("Scroll View/Viewport"), warp.transform })
        {
            stretched.anchorMin = Vector2.zero;
            stretched.anchorMax = Vector2.one;
            stretched.sizeDelta = Vector2.zero;
        }
        // ReplaceUIScrollView is added after UIWarpContent already has its prefab and size.
        ScBuild(replace, "", ":ReplaceUIScrollView");
        Transform quick = scene.Find("QuickGoUI");
        Transform item = quick.Find("Scroll View/Viewport/Item");
        item.gameObject.SetActive(false);
        // The item template's click calls QuickGoUIBtnClick with the template's own GameObject as
        // the argument.
        QuickGoUI list = ScBuild(quick, "", ":QuickGoUI").GetComponent<QuickGoUI>();
        item.GetComponent<Button>().onClick.AddPersistentListener(list, "QuickGoUIBtnClick", item.gameObject);
    }

    // A grid of ScCells cells (buttons with Text and Image children, the cell's inspector fields set), recycled by its disabled grid script.
    static void ScGrid<TCell, TGrid>(Transform root, string path) where TCell : MonoBehaviour where TGrid : MonoBehaviour
    {
        // An empty spec only makes the grid node at path, or finds it if it exists.
        Transform grid = ScBuild(root, path, "");
        for (int i = 0; i < ScCells; i++)
        {
            // Each cell gets an Image and a Button on itself, Text and Image children, and
            // WhetherVisible.
            Transform cell = ScBuild(grid, "Cell" + i, ":Image,Button\nText:Text\nImage:Image\n:WhetherVisible");
            TCell c = cell.gameObject.AddComponent<TCell>();
            // Only public fields named childImage or childText are filled. A cell type without
            // them is skipped.
            foreach (string field in new[] { "childImage", "childText" })
            {
                FieldInfo f = typeof(TCell).GetField(field);
                if (f != null)
                {
                    // From the child, the first component assignable to the field's type is taken;
                    // childImage reads from the "Image" child and childText from "Text".
                    // Array.Find gives null when none matches, and null is stored.
                    f.SetValue(c, Array.Find(cell.Find(field == "childImage" ? "Image" : "Text").GetComponents<Component>(), f.FieldType.IsInstanceOfType));
                }
            }
        }
        // The grid script is off when added, so it does not start recycling on its own.
        grid.gameObject.AddComponent<TGrid>().enabled = false;
    }

    // The single-product showroom as the UI root holds it: JhShowProInfoManager on its UI camera, with the showroom panel
    // (Cancvas_SingleShow, the panel UtilToolFunction shows) and its info panel and change board (group, variant and related views).
    static void ScShowroom()
    {
        Transform show = ScenePlace("UIManagerController/UICamera").transform;
        // The UI camera is deactivated while the showroom is built, so no script under it wakes
        // until the last line turns it back on.
        show.gameObject.SetActive(false);
        ScBuild(show, "", ScShow);
        foreach (string view in new[] { "GroupView", "DateView", "EquipView" })
        {
            // Each view's ButtonPre template is hidden. Then the view object gets the script named
            // like itself: GroupView, DateView or EquipView.
            show.Find("Cancvas_SingleShow/" + view + "/ButtonPre").gameObject.SetActive(false);
            ScBuild(show, "Cancvas_SingleShow/" + view, ":" + view);
        }
        // The info panel script and JhShowProInfoManager are added last, once all three views
        // exist.
        ScBuild(show, "", "Cancvas_SingleShow/ProductInfoBg:SingleShpwProductInfo\n:JhShowProInfoManager");
        // Activating here wakes every script under the camera at once, with all children already
        // in place.
        show.gameObject.SetActive(true);
    }

    // The single-product viewer on the EntityRoot: RotateScaleController3D with its MainCamera (EntityCamera), CameraRoot and
    // Product; WorldRootController on WorldRoot (its Start hides WorldRoot until a scene's load shows it); the NGUI root with
    // the viewer's list prefab (Prefabs/NGUI/Horizontal: UIWrapContent, NguiListHelper, items).
    static void ScViewer()
    {
        Transform entity = ScenePlace("EntityRoot").transform;
        // Makes the three children that RotateScaleController3D needs; only EntityCamera gets a
        // Camera.
        ScBuild(entity, "", "Product\nCameraRoot\nEntityCamera:Camera");
        RotateScaleController3D viewer = SceneAdd<RotateScaleController3D>(entity.gameObject);
        viewer.Product = entity.Find("Product");
        viewer.CameraRoot = entity.Find("CameraRoot");
        viewer.MainCamera = entity.Find("EntityCamera");
        // Adds WorldRootController only while its static Me is null.
        if (WorldRootController.Me == null)
        {
            SceneAdd<WorldRootController>(ScenePlace("WorldRoot"));
        }
        // Puts the NGUI UIRoot on UIManagerController, above the showroom's camera.
        SceneAdd<UIRoot>(ScenePlace("UIManagerController"));
        Transform list = ((GameObject)Resources.Load("Prefabs/NGUI/Horizontal")).transform;
        // A childCount guard, as in ScResourcePrefabs, so the list prefab is built once per run.
        if (list.childCount == 0)
        {
            // The grid node holds UIWrapContent and NguiListHelper. NguiListHelper's bg and bgLI
            // sprites are set from its two sprite children.
            Transform wrap = ScBuild(list, "Scroll View/Grid", "Bg:UISprite\nBgLI:UISprite\n:UIWrapContent\n:NguiListHelper");
            wrap.GetComponent<NguiListHelper>().bg = wrap.Find("Bg").GetComponent<UISprite>();
            wrap.GetComponent<NguiListHelper>().bgLI = wrap.Find("BgLI").GetComponent<UISprite>();
            for (int i = 0; i < ScCells; i++)
            {
                // Makes ScCells items, Item0 to Item5, each with a label and a texture.
                ScBuild(wrap, "Item" + i, "Label:UILabel\nTexture:UITexture");
            }
        }
    }

    // chatwith <designerId>: the designer's list item (MessageItemUI's missing caller) opens the chat with that designer:
    // MessagePanelManager.ToChat with the designer the server describes, from the messages' main page.
    static void Verb_chatwith(string args)
    {
        // Declared null first so the lambda can refer to itself and unsubscribe.
        OnGetDesignerDetail got = null;
        got = (state, err, msg, designer) =>
        {
            // Unsubscribes before acting, so the handler serves exactly one reply.
            TbServerBridge._onGetDesignerDetail -= got;
            // ToChat is called even when the server's reply has no designer. The log then reads
            // "nobody".
            MessagePanelManager.Instance.ToChat(designer, MessagePanelManager.Instance.transform.Find("MessageMainPanel"));
            Console.WriteLine("[player] chat with " + (designer == null ? "nobody" : designer.Name));
        };
        // Subscribes before the request, so a reply raised during Tb_DesignerDetail is not missed.
        TbServerBridge._onGetDesignerDetail += got;
        TbServerBridge.Singleton.Tb_DesignerDetail(args.Trim());
    }

    // homepages: the home tab's pages: the designer-works and discover grids (GridAndLoop_Designer / _DiscoverSub, filled
    // from the works lists that DataSave keeps), the brand, space, work and designer buttons, the style filters,
    // the page bar, the page buttons and the search field.
    static void Verb_homepages(string args)
    {
        Transform home = ScenePlace("AppCanvas/DesignMyHomePanel/Main").transform;
        // PageManager goes on Main, and its BrandSubPanel field is set from the BrandSub node this
        // line makes.
        ScBuild(home, "", ":PageManager\nBrandSub/Top/Title:Text");
        PageManager.GetInstance().BrandSubPanel = home.Find("BrandSub");
        ScBuild(home, "Designer", "View:ScrollRect,RectTransform\nView/Content:RectTransform\nView/Content/Grid");
        ScBuild(home, "Discover", "View:ScrollRect,RectTransform\nView/Grid:RectTransform");
        // Each of the two grids gets four cells, Cell0 to Cell3, with a title and an image.
        foreach (string path in new[] { "Designer/View/Content/Grid", "Discover/View/Grid" })
        {
            for (int i = 0; i < 4; i++)
            {
                ScBuild(home, path + "/Cell" + i, ":WhetherVisible\nTitle:Text\nImage:Image");
            }
        }
        // At least 1. With no design works, both grids get maxIndex 1; with 7, both get 7.
        int works = Math.Max(DataSave.Data_DesignWork.Count, 1);
        ScBuild(home, "Designer/View/Content/Grid", ":GridAndLoop_Designer").GetComponent<GridAndLoop_Designer>().maxIndex = works;
        ScBuild(home, "Discover/View/Grid", ":GridAndLoop_DiscoverSub").GetComponent<GridAndLoop_DiscoverSub>().maxIndex = works;
        // One button or field for each home page script, under Main/Page. The numbered and
        // non-English names are used exactly as they stand.
        ScBuild(home, "Page", @"
            Brands/12:Button,BrandItemBtn
            Brands/12/Title:Text
            Spaces/9/List/Row/305:Button,FurnitureItem
            Works/77/Scheme:Button,SchemeItemBtn
            Designers/88/Card/Info/HeadImage:Button,DesignerItemBtn
            Filters/风格/List/现代:Toggle,SchemeCategorySubItemBtn
            Filters/风格/List/北欧:Toggle,SchemeCategorySubItemBtn
            Bar/Home:Button,HomeMenuBarBtn
            Bar/Home/Highlight
            Bar/Find:Button,HomeMenuBarBtn
            Bar/Find/Highlight
            Back:Button,BackBtn
            Collect:Button,CollectBtn
            Find:Button,FindBtn
            Share:Button,ShareBtn
            Sure:Button,SureBtn
            Buy:Button,BuyBtn
            Search:InputField,SearchInputField");
        // Gives the brand button's title a fixed text.
        home.Find("Page/Brands/12/Title").GetComponent<Text>().text = "Oak & Co";
        Console.WriteLine("[player] home pages: AppCanvas/DesignMyHomePanel/Main/{Designer, Discover, Page}");
    }

    // guide: the first-run guide under the guidance panel: four pages (each with its close button) in a scroll view, page dots.
    static void Verb_guide(string args)
    {
        Transform guide = ScenePlace("UIRoot/UICamera/GuidancePanel/StartGuidance").transform;
        // The guide is built inactive and activated at the end, so StartGuidance wakes with all
        // four pages in place.
        guide.gameObject.SetActive(false);
        guide = ScBuild(guide, "", ":ScrollRect\n:CanvasGroup");
        for (int i = 0; i < 4; i++)
        {
            // Page i adds Grid/Page i with a Close button and toggle SelectTog/i. For i = 2 that
            // is Grid/Page2, Grid/Page2/Close and SelectTog/2.
            ScBuild(guide, "", "Grid/Page" + i + ":Button\nGrid/Page" + i + "/Close:Button\nSelectTog/" + i + ":Toggle");
        }
        // StartGuidance is added after all pages and toggles exist.
        ScBuild(guide, "", ":StartGuidance");
        guide.gameObject.SetActive(true);
        Console.WriteLine("[player] guide at UIRoot/UICamera/GuidancePanel/StartGuidance");
    }

    // productdetails: the slide-in product details panel (ProductDetailsPanelAnimation) with its photo strip and figures.
    static void Verb_productdetails(string args)
    {
        Transform panel = ScenePlace("UIRoot/UICamera/ProductDetailsPanel").transform;
        // The panel stays inactive while it is built, and the last line activates it.
        panel.gameObject.SetActive(false);
        // The ":RectTransform" line comes first, so the panel's Transform becomes a RectTransform
        // and the cast for anchoredPosition holds.
        panel = ScBuild(panel, "", ":RectTransform\nImage:Image\nContent/Scheme:RectTransform\nContent/Scheme/UpDivision/Goods_Thumb/Grid\nContent/Scheme/DownDivision:RectTransform");
        // Each listed figure becomes a child of 产品参数 with a "text" Text; the names are used as
        // they stand.
        foreach (string f in new[] { "产品尺寸", "使用环境", "结构", "执行标准", "产地", "材料", "油漆", "立刻购买Btn" })
        {
            ScBuild(panel, "Content/Scheme/DownDivision/产品参数/" + f, "text:Text");
        }
        ((RectTransform)panel).anchoredPosition = new Vector2(0, -800);
        // The animation script is added after the panel has been moved to (0, -800).
        ScBuild(panel, "", ":ProductDetailsPanelAnimation");
        panel.gameObject.SetActive(true);
        Console.WriteLine("[player] product details panel at UIRoot/UICamera/ProductDetailsPanel");
    }

    // photo <w> <h>: the device's camera or album saves a w x h picture and the native side reports its path to the app.
    static void Verb_photo(string args)
    {
        // The two numbers are truncated to integers for the texture's width and height.
        float[] n = EdNumbers(args);
        // The tick count makes each call's file name distinct.
        string path = System.IO.Path.Combine(Application.persistentDataPath, "photo_" + DateTime.Now.Ticks + ".png");
        // CreateDirectory does nothing when the folder already exists.
        System.IO.Directory.CreateDirectory(Application.persistentDataPath);
        // Writes a PNG of a fresh texture of the requested size to that path.
        System.IO.File.WriteAllBytes(path, new Texture2D((int)n[0], (int)n[1]).EncodeToPNG());
        // Delivers the path by SendMessage to OnPhotoSaveReturn on the object that holds the first
        // TbUCamObj found.
        Object.FindObjectOfType<TbUCamObj>().gameObject.SendMessage("OnPhotoSaveReturn", path);
    }

    // clickrow <list path> <index> [<path in the row>]: the user taps a row of a list (rows copied from one prefab share
    // their name), or a button or toggle in it (a tap flips a toggle).
    static void Verb_clickrow(string args)
    {
        // a[0] is the list's path. a[1] is the index, optionally followed by a path inside the
        // row.
        string[] a = ScPathAndRest(args);
        // Splits at the first space only, so the inner path may itself hold spaces.
        string[] rest = a[1].Split(new[] { ' ' }, 2);
        // Rows are picked by child index, because copies of one prefab share a name. For example,
        // "List/Grid 2 SelectTog" picks the third row's SelectTog.
        Transform row = Find(a[0]).transform.GetChild(int.Parse(rest[0]));
        GameObject target = (rest.Length > 1 ? row.Find(rest[1]) : row).gameObject;
        // A toggle is flipped rather than set, as a tap would flip it; anything else must be a
        // Button, whose onClick is invoked.
        if (target.GetComponent<Toggle>() != null)
        {
            target.GetComponent<Toggle>().isOn = !target.GetComponent<Toggle>().isOn;
        }
        else
        {
            target.GetComponent<Button>().onClick.Invoke();
        }
    }

    // mousedrag <dx> <dy> <frames>: the user drags the mouse with its left button held, moving (dx, dy) each frame.
    static void Verb_mousedrag(string args)
    {
        float[] n = EdNumbers(args);
        // For example, "3 -1 10" holds the button down for 10 frames, with the axes at 3 and -1 on
        // each frame.
        for (int i = 0; i < (int)n[2]; i++)
        {
            Input.SetMouseButton(0, true);
            Input.SetAxis("Mouse X", n[0]);
            Input.SetAxis("Mouse Y", n[1]);
            Frame();
        }
        // Released after the last frame; the axes are not reset here.
        Input.SetMouseButton(0, false);
    }

    // toggle <path> on|off: the user switches a toggle.
    static void Verb_toggle(string args)
    {
        // The last space separates path and state, so the path may hold spaces, as in "A/B C on".
        int space = args.LastIndexOf(' ');
        // Any word other than "on" switches the toggle off.
        Find(args.Substring(0, space)).GetComponent<Toggle>().isOn = args.Substring(space + 1) == "on";
    }

    // type <path> <text>: the user types text into an input field.
    static void Verb_type(string args)
    {
        string[] a = ScPathAndRest(args);
        // When the whole argument is a path, the rest is empty, so the field is cleared.
        Find(a[0]).GetComponent<InputField>().text = a[1];
    }

    // choose <path> <index>: the user picks an option of a dropdown.
    static void Verb_choose(string args)
    {
        string[] a = ScPathAndRest(args);
        // The index is parsed with the invariant culture.
        Find(a[0]).GetComponent<Dropdown>().value = int.Parse(a[1], CultureInfo.InvariantCulture);
    }

    // scroll <path> <x> <y>: the user scrolls a scroll view to that normalized position.
    static void Verb_scroll(string args)
    {
        string[] a = ScPathAndRest(args);
        float[] n = EdNumbers(a[1]);
        ScrollRect rect = Find(a[0]).GetComponent<ScrollRect>();
        // Both values go straight to the ScrollRect's normalized positions.
        rect.horizontalNormalizedPosition = n[0];
        rect.verticalNormalizedPosition = n[1];
    }

    // A path (it may hold spaces, up to the last object that exists) and the rest of the line.
    static string[] ScPathAndRest(string args)
    {
        // Tries the whole line first, then each shorter prefix ending before a space. For "A B 2":
        // "A B 2", then "A B"; if "A B" exists, the result is ["A B", "2"]. The loop ends when
        // LastIndexOf finds no space (-1).
        for (int at = args.Length; at > 0; at = args.LastIndexOf(' ', at - 1))
        {
            string path = args.Substring(0, at);
            try
            {
                // Relies on Find throwing ArgumentException for a path with no object; that
                // exception moves the loop to the next prefix.
                Find(path);
                return new[] { path, at < args.Length ? args.Substring(at + 1) : string.Empty };
            }
            catch (ArgumentException)
            {
            }
        }
        // Reached when no prefix names an object, including when the line is empty.
        throw new ArgumentException("no object in " + args);
    }

    // Builds "path:Type,Type" lines under parent/path (made where missing; ":Type" puts the type on that object itself) and
    // returns parent/path. Types are looked up in UnityEngine.UI, UnityEngine, the app and the plug-ins.
    static Transform ScBuild(Transform parent, string path, string spec)
    {
        // (a UI component turns the object's Transform into a RectTransform: each is taken from its object again)
        GameObject at = ScNode(parent, path).gameObject;
        // Lines are separated by line breaks and trimmed, so the indentation in the spec constants
        // does not matter.
        foreach (string raw in spec.Split('\n'))
        {
            string line = raw.Trim();
            if (line.Length == 0)
            {
                continue;
            }
            // Only the first colon counts, so a path cannot contain one, and everything after it
            // is the type list.
            int colon = line.IndexOf(':');
            // An empty path, as in ":Type", makes ScNode return the object itself.
            Transform go = ScNode(at.transform, colon < 0 ? line : line.Substring(0, colon));
            if (colon < 0)
            {
                continue;
            }
            foreach (string name in line.Substring(colon + 1).Split(','))
            {
                Type type = ScType(name.Trim());
                // A type is added only when no component is an instance of it. Building the same
                // spec again adds nothing. Asking for RectTransform on a plain Transform does add
                // it, since Transform is not a RectTransform.
                if (Array.Find(go.GetComponents<Component>(), c => type.IsInstanceOfType(c)) == null)
                {
                    go.gameObject.AddComponent(type);
                }
            }
        }
        // Returns the object's current transform, which may now be a RectTransform.
        return at.transform;
    }

    /// <summary>
    /// Walks the path one name at a time, creating each missing child.
    /// </summary>
    static Transform ScNode(Transform parent, string path)
    {
        // The transform is read from its GameObject, as in ScBuild, in case a UI component
        // replaced it.
        Transform t = parent.gameObject.transform;
        // Empty segments are dropped, so "" and "A//B" resolve like the parent and "A/B".
        foreach (string name in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
        {
            // Transform.Find with a single name looks only at direct children. The first child
            // with that name is reused.
            Transform next = t.Find(name);
            if (next == null)
            {
                next = new GameObject(name).transform;
                // SetParent with false keeps the new object's local position, rotation and scale
                // at their defaults.
                next.SetParent(t, false);
            }
            t = next;
        }
        return t;
    }

    /// <summary>
    /// Short-name type cache, filled on the first ScType call and kept for the run.
    /// </summary>
    static Dictionary<string, Type> s_ScTypes;

    static Type ScType(string name)
    {
        if (s_ScTypes == null)
        {
            s_ScTypes = new Dictionary<string, Type>();
            // The assemblies are scanned in this order. For a short name found in more than one of
            // them, the first one wins.
            foreach (Assembly a in new[] { typeof(GameObject).Assembly, App, typeof(UISprite).Assembly })
            {
                foreach (Type t in a.GetTypes())
                {
                    // Only Component types are kept. Nested types with the same short name, such
                    // as the CellView classes, collapse to one entry; those are added with
                    // AddComponent<T> instead.
                    if (typeof(Component).IsAssignableFrom(t) && !s_ScTypes.ContainsKey(t.Name))
                    {
                        s_ScTypes[t.Name] = t;
                    }
                }
            }
        }
        Type type;
        // Lookup is by exact, case-sensitive short name.
        if (!s_ScTypes.TryGetValue(name, out type))
        {
            // An unknown name stops the build at that line. Objects and components made before it
            // remain.
            throw new ArgumentException("no type " + name);
        }
        return type;
    }

    // "path:Method[:arg]" items: the button at each path calls that method of the target (arg: true, a number, or the object at that path).
    static void ScWire(Object target, Transform root, string wiring)
    {
        // Items are separated by spaces, so a path containing a space cannot be wired this way.
        foreach (string item in wiring.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
        {
            string[] p = item.Split(':');
            object arg = null;
            if (p.Length > 2)
            {
                // The third part is checked in order: "true" becomes a bool, then an object found
                // under root becomes its GameObject, and otherwise it is parsed as an int. A part
                // that is none of these makes int.Parse throw.
                arg = p[2] == "true" ? (object)true : root.Find(p[2]) != null ? root.Find(p[2]).gameObject : (object)int.Parse(p[2]);
            }
            // Items with two parts pass a null argument.
            root.Find(p[0]).GetComponent<Button>().onClick.AddPersistentListener(target, p[1], arg);
        }
    }
}
