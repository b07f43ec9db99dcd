// Test helper: the app's UGUI shell as its scene would hold it — the objects that MyAppController, LoginPanelContoller,
// PersonalCenterPanelManager, MessagePanelManager and CollectPanelManager look up, with their controllers attached.
using Assets.Scripts.UI.Btn;
using MideNex;
using UnityEngine;

namespace Tests.Screens
{
    public sealed class App
    {
        public readonly Transform Root;
        public readonly Transform Login;
        public readonly Transform Personal;
        public readonly Transform Message;
        public readonly Transform Collect;
        public readonly Transform MenuBar;
        public readonly LoadingPanel Loading;

        public const string LoginSpec = @"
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

        public const string PersonalSpec = @"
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
            PersonalMyWorksPanel/MyWorkListGrid/TopIma/HeadImaBg/HeadIma:Image
            PersonalMyWorksPanel/MyWorkListGrid/TopIma/Name:Text
            PersonalDatePanel/Bg/HeadBtn:Button
            PersonalDatePanel/TopBg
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
            PersonalPublishPanel/EditPublishCenterP/Grid";

        public const string MessageSpec = @"
            MessageMainPanel/Grid
            MessageMainPanel/WithDsrChatItem:Button
            MessageMainPanel/WithDsrChatItem/Name:Text
            MessageMainPanel/WithDsrChatItem/LastMsg:Text
            MessageChatPanel:ScrollRect
            MessageChatPanel/TopBg/Name:Text
            MessageChatPanel/ChatViewGrid:RectTransform
            MessageChatPanel/ChatViewGrid/TopDesignerInfo/HeadImaMask/HeadIma:Image
            MessageChatPanel/MessageInput:InputField
            MessageChatPanel/MessageInput/SendBtn:Button";

        public const string CollectSpec = @"
            Grid
            WorksItem/ShowIma:Image
            WorksItem/Designer:Text
            WorksItem/CollectAndSeeNum:Text
            WorksItem/DeleteBtn:Button";

        // The whole shell; Awake/Start of its controllers run as they would on the scene's load.
        public App(Stage stage)
        {
            Loading = global::LoadingPanel.Me;
            Root = new GameObject("AppCanvas").transform;
            Login = Stage.Go(Root, "LoginPanel").transform;
            Stage.Build(Login, LoginSpec);
            Message = Stage.Go(Root, "MessagePanel").transform;
            Stage.Build(Message, MessageSpec);
            MenuBar = Stage.Go(Root, "MenuBarPanel").transform;
            foreach (string btn in new[] { "DesignMyHomeBtn", "MessageBtn", "PersonalCenterBtn", "CollectBtn" })
            {
                Stage.Build(MenuBar, btn + ":Toggle\n" + btn + "/Label:Text");
                Stage.Add<MainMenuBarBtn>(MenuBar, btn);
            }
            Personal = Stage.Go(Root, "DesignerPersonalCenterPanel").transform;
            Stage.Build(Personal, PersonalSpec);
            Collect = Stage.Go(Root, "CollectPanel").transform;
            Stage.Build(Collect, CollectSpec);
            Stage.Go(Root, "DesignMyHomePanel/Main");

            for (int i = 1; i < Personal.childCount; i++)
            {
                Personal.GetChild(i).gameObject.SetActive(false);
            }
            Stage.Add<IndentItemUI>(Personal, "PersonalIndentSuperPanel/IndentItem");
            Stage.Add<ReceiveAddressItemUI>(Personal, "PersonalIndentSuperPanel/ReceiveAddressItem");
            Stage.Add<CollectWorksItemUI>(Collect, "WorksItem");
            Root.gameObject.AddComponent<ResourcesManager>();
            Root.gameObject.AddComponent<PlayerInfo>();
            Root.gameObject.AddComponent<MyAppController>();
            Root.gameObject.AddComponent<PersonalCenterPanelManager>();
            Login.gameObject.AddComponent<LoginPanelContoller>();
            Message.gameObject.AddComponent<MessagePanelManager>();
            Collect.gameObject.AddComponent<CollectPanelManager>();
            stage.Frames(2);
        }

        public static MainMenuBarBtn Tab(App app, string name)
        {
            return app.MenuBar.Find(name).GetComponent<MainMenuBarBtn>();
        }
    }
}
