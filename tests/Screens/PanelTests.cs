using Oblavel;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Screens
{
    // F1-F3: the panel registry, the UGUI panel stack and helpers, the app's main tabs.
    public class PanelTests
    {
        [Fact]
        public void F1_PanelsUnderTheUiCameraAreShownAndHiddenByName()
        {
            using (Stage s = new Stage(uiManager: false))
            {
                PanelBase a = Stage.Add<PanelBase>(null, "UIRoot/UICamera/Scene3D");
                PanelBase b = Stage.Add<PanelBase>(null, "UIRoot/UICamera/LoadingPanel");
                PanelBase c = Stage.Add<PanelBase>(null, "UIRoot/UICamera/DesignUI");
                Stage.Go(null, "UIRoot/UICamera/NotAPanel");
                UIManagerController ui = new GameObject("UIManagerController").AddComponent<UIManagerController>();

                Assert.Same(b, ui.GetPanel("LoadingPanel"));
                Assert.Null(ui.GetPanel("NotAPanel"));
                ui.CloseUI();
                Assert.False(a.visible || b.visible || c.visible);
                Assert.Same(a, ui.ShowPanel("Scene3D"));
                Assert.True(a.visible);
                Assert.Null(ui.ShowPanel("Nothing"));
                ui.ShowPanel("DesignUI");
                ui.ShowXPanelCloseOther("LoadingPanel");
                Assert.True(b.visible);
                Assert.False(a.visible || c.visible);
                ui.CloseXPanelShowOther("LoadingPanel");
                Assert.False(b.visible);
                Assert.True(a.visible && c.visible);
                Assert.Same(c, ui.ClosePanel("DesignUI"));
                Assert.False(c.visible);
            }
        }

        [Fact]
        public void F2_BackButtonPopsThePanelStackAndTwoBacksQuit()
        {
            using (Stage s = new Stage())
            {
                ApplicationUiTool ut = ApplicationUiTool.Singleton;
                Transform main = Stage.Go(null, "Canvas/Main").transform;
                Transform detail = Stage.Go(null, "Canvas/Detail").transform;
                Stage.Build(detail, "BackBtn:Button\nOtherBack:Button");
                detail.Find("BackBtn").gameObject.AddComponent<OnBackButtonClickEvent>();
                ut.RegisterBackBtnEvent(detail, "OtherBack");
                ut.panelList.Add(main);

                ut.PanelPush(main, detail);
                Assert.False(main.gameObject.activeSelf);
                Assert.True(detail.gameObject.activeSelf);
                Stage.Click(detail, "BackBtn");
                Assert.True(main.gameObject.activeSelf);
                Assert.False(detail.gameObject.activeSelf);
                Assert.Single(ut.panelList);

                ut.PanelPush(main, detail, false);
                Stage.Click(detail, "OtherBack");
                Assert.Single(ut.panelList);
                ut.PanelPop();
                Assert.Contains("再按一次退出程序", s.Output);
                Assert.False(EngineLoop.QuitRequested);
                s.Frames(1);
                ut.PanelPop();
                Assert.True(EngineLoop.QuitRequested);
            }
        }

        [Fact]
        public void F2_HelpersFindControlsLoadImagesAndShowPanelParts()
        {
            using (Stage s = new Stage())
            {
                ApplicationUiTool ut = ApplicationUiTool.Singleton;
                Transform p = Stage.Go(null, "Canvas/P").transform;
                Stage.Build(p, "A:Button\nB:Toggle\nC:InputField\nD:Image\nE:Text");
                int clicks = 0;
                Button a = ut.GetButton(() => clicks++, p, "A");
                a.onClick.Invoke();
                Assert.Equal(1, clicks);
                Assert.Null(ut.GetButton(() => clicks++, p));
                Assert.NotNull(ut.GetToggle(p, "B"));
                Assert.NotNull(ut.GetInputField(p, "C"));
                Assert.NotNull(ut.GetImage(p, "D"));
                Assert.NotNull(ut.GetText(p, "E"));

                ut.InitPanel(p, 1, 2);
                Assert.Equal(new[] { false, true, true, false, false }, Active(p));
                ut.InitPanel(p, 4, 2);
                Assert.Equal(new[] { false, true, true, false, false }, Active(p));
                GameObject copy = ut.AddChild(p.gameObject, p.Find("E").gameObject);
                Assert.True(copy.activeSelf);
                Assert.Equal(6, p.childCount);
                ut.ClearChild(p, 3);
                s.Frames(1);
                Assert.Equal(3, p.childCount);

                bool? ok = null;
                Texture2D tex = null;
                ut.LoadTexture2DByPath("http://" + s.Host.Address + "/files/goods_101.png", (b, t) => { ok = b; tex = t; });
                Assert.True(s.Until(() => ok.HasValue));
                Assert.True(ok.Value);
                Assert.NotNull(tex);
                ok = null;
                ut.LoadTexture2DByPath("http://" + s.Host.Address + "/files/nothing.gif", (b, t) => ok = b);
                Assert.True(s.Until(() => ok.HasValue));
                Assert.False(ok.Value);

                ut.ShowTip("你好", AlertViewDuration.Long);
                Assert.Contains("ShowAlertView_L(\"你好\")", s.Output);
            }
        }

        [Fact]
        public void F2_ToggleShowsItsOnOrOffObjectAndUiPrefabsComeFromResources()
        {
            using (Stage s = new Stage())
            {
                Toggle tog = Stage.Add<Toggle>(null, "Canvas/Tog");
                OnToggleChangeEvent ev = tog.gameObject.AddComponent<OnToggleChangeEvent>();
                GameObject on = Stage.Go(null, "Canvas/On");
                GameObject off = Stage.Go(null, "Canvas/Off");
                ev.onStatuGo = on;
                ev.offStatuGo = off;
                tog.isOn = true;
                Assert.True(on.activeSelf);
                Assert.False(off.activeSelf);
                tog.isOn = false;
                Assert.False(on.activeSelf);
                Assert.True(off.activeSelf);

                ResourcesManager rm = new GameObject("Res").AddComponent<ResourcesManager>();
                GameObject prefab = rm.GetUiObjByUiType(ResourcesUiType.ChatMyTextItemUI);
                Assert.Equal("ChatMyTextItemUI", prefab.name);
                Assert.Same(prefab, Stage.Prefab("UIPrefabs/ChatMyTextItemUI"));
            }
        }

        [Fact]
        public void F3_MainTabsShowTheirPanelsAndAskTheServer()
        {
            using (Stage s = new Stage())
            {
                App app = new App(s);
                Assert.Equal("True", PlayerPrefs.GetString("isAutoLogin"));
                Assert.True(s.Bridge.AutoLogin);

                App.Tab(app, "PersonalCenterBtn").GetComponent<Toggle>().isOn = true;
                Assert.Equal("PersonalCenterBtn", MyAppController.instance.SelectBtn);
                Assert.True(app.Personal.gameObject.activeSelf);
                Assert.True(app.Login.gameObject.activeSelf);
                Assert.True(app.Login.Find("LoginMainP").gameObject.activeSelf);
                Assert.Equal(new Color32(223, 172, 63, 255), (Color32)app.MenuBar.Find("PersonalCenterBtn/Label").GetComponent<Text>().color);

                s.LogIn();
                App.Tab(app, "CollectBtn").GetComponent<Toggle>().isOn = true;
                Assert.False(app.Personal.gameObject.activeSelf);
                Assert.True(app.Collect.gameObject.activeSelf);
                Assert.True(s.Until(() => app.Collect.Find("Grid").childCount > 0));
                Assert.Equal(new Color32(98, 98, 98, 255), (Color32)app.MenuBar.Find("PersonalCenterBtn/Label").GetComponent<Text>().color);

                bool friends = false;
                OnShowFriendsReturn seen = (a, b, c, d, e) => friends = true;
                TbServerBridge._OnShowFriendsReturn += seen;
                App.Tab(app, "MessageBtn").GetComponent<Toggle>().isOn = true;
                Assert.True(app.Message.Find("MessageMainPanel").gameObject.activeSelf);
                Assert.False(app.Message.Find("MessageChatPanel").gameObject.activeSelf);
                Assert.True(s.Until(() => friends));
                TbServerBridge._OnShowFriendsReturn -= seen;

                App.Tab(app, "DesignMyHomeBtn").GetComponent<Toggle>().isOn = true;
                Assert.True(app.Root.Find("DesignMyHomePanel").gameObject.activeSelf);
                Assert.False(app.Message.gameObject.activeSelf);
            }
        }

        [Fact]
        public void F3_NetworkLossAndReturnAreShownAsTips()
        {
            using (Stage s = new Stage())
            {
                App app = new App(s);
                s.Host.Server.Stop();
                s.Bridge.Tb_GetRoomTypeList();
                Assert.True(s.Until(() => s.Saw("网络出错")));
                StandInServer.ServerStandIn again = StandInServer.ServerStandIn.Start(0);
                s.Bridge.Set_ServerIp("127.0.0.1:" + again.Port);
                s.Bridge.Tb_GetDesignTypeList();
                Assert.True(s.Until(() => s.Saw("网络恢复")));
                again.Stop();
            }
        }

        static bool[] Active(Transform p)
        {
            bool[] a = new bool[p.childCount];
            for (int i = 0; i < a.Length; i++)
            {
                a[i] = p.GetChild(i).gameObject.activeSelf;
            }
            return a;
        }
    }
}
