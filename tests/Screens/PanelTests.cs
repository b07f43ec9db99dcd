/*
 * Covers the two panel systems and the app shell. UIManagerController shows and hides panels by
 * name. ApplicationUiTool keeps a stack of opened panels and supplies lookup, cloning,
 * image-loading and tip helpers. MyAppController's bottom tabs switch panels and trigger server
 * requests. Tests read state directly from these singletons, from panel active flags, and from the
 * Stage output log, where native calls and tips are written as text. The last test stops the
 * server partway through to check that lost and restored connections are reported.
 */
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
            using (Stage s = new Stage(false, true, "scene3d"))
            {
                UIManagerController ui = UIManagerController.Me;
                PanelBase a = LoadingPanel.Me;
                PanelBase b = DesignUI.Me;
                PanelBase c = GuidancePanel.Me;
                // GetPanel returns the same instance the panel exposes as Me, and null for a name
                // no panel has.
                Assert.Same(a, ui.GetPanel("LoadingPanel"));
                Assert.Null(ui.GetPanel("NotAPanel"));
                // CloseUI hides all three panels at once. ShowPanel returns the panel it showed,
                // or null for an unknown name.
                ui.CloseUI();
                Assert.False(a.visible || b.visible || c.visible);
                Assert.Same(b, ui.ShowPanel("DesignUI"));
                Assert.True(b.visible);
                Assert.Null(ui.ShowPanel("Nothing"));
                ui.ShowPanel("GuidancePanel");
                // ShowXPanelCloseOther leaves only the named panel visible. CloseXPanelShowOther
                // then hides it, and both panels that were open before become visible again.
                ui.ShowXPanelCloseOther("LoadingPanel");
                Assert.True(a.visible);
                Assert.False(b.visible || c.visible);
                ui.CloseXPanelShowOther("LoadingPanel");
                Assert.False(a.visible);
                Assert.True(b.visible && c.visible);
                // ClosePanel returns the panel it closed.
                Assert.Same(c, ui.ClosePanel("GuidancePanel"));
                Assert.False(c.visible);
            }
        }

        [Fact]
        public void F2_BackButtonPopsThePanelStackAndTwoBacksQuit()
        {
            using (Stage s = new Stage())
            {
                App app = new App(s);
                s.LogIn();
                ApplicationUiTool ut = ApplicationUiTool.Singleton;
                // A tab is switched by turning its toggle on, which runs the tab's handler.
                App.Tab(app, "PersonalCenterBtn").GetComponent<Toggle>().isOn = true;
                Transform main = app.Personal.Find("PersonalCenterPanel");
                Transform detail = app.Personal.Find("PersonalDatePanel");
                // Opening the detail panel hides the centre panel and pushes a second entry, so
                // panelList grows from one to two. BackBtn pops it back to one and shows the
                // centre panel again.
                Stage.Click(main, "Bg/InfoBtn");
                Assert.False(main.gameObject.activeSelf);
                Assert.True(detail.gameObject.activeSelf);
                Assert.Equal(2, ut.panelList.Count);
                Stage.Click(detail, "TopBg/BackBtn");
                Assert.True(main.gameObject.activeSelf);
                Assert.False(detail.gameObject.activeSelf);
                Assert.Single(ut.panelList);

                // With one panel left, Back no longer pops. The first press shows the press-again
                // tip and does not quit. After one frame, a second press sets QuitRequested.
                Stage.Click(detail, "TopBg/BackBtn");
                Assert.Single(ut.panelList);
                Assert.Contains("再按一次退出程序", s.Output);
                Assert.False(EngineLoop.QuitRequested);
                s.Frames(1);
                Stage.Click(detail, "TopBg/BackBtn");
                Assert.True(EngineLoop.QuitRequested);
            }
        }

        [Fact]
        public void F2_HelpersFindControlsLoadImagesAndShowPanelParts()
        {
            using (Stage s = new Stage())
            {
                App app = new App(s);
                ApplicationUiTool ut = ApplicationUiTool.Singleton;
                Transform p = app.Personal.Find("PersonalSettingPanel/Bg");
                int clicks = 0;
                // GetButton wires the callback to the button it finds; called without a name it
                // returns null.
                Button a = ut.GetButton(() => clicks++, p, "AboutBtn");
                a.onClick.Invoke();
                Assert.Equal(1, clicks);
                Assert.Null(ut.GetButton(() => clicks++, p));
                Assert.NotNull(ut.GetToggle(p, "ReceiveInformTog"));
                Assert.NotNull(ut.GetInputField(app.Personal, "PersonalDatePanel/ChangeNamePanel/NameInput"));
                Assert.NotNull(ut.GetImage(app.Personal, "PersonalCenterPanel/Bg/Name/HeadImaBg/HeadIma"));
                Assert.NotNull(ut.GetText(app.Personal, "PersonalCenterPanel/Bg/Name/Name"));

                Transform pages = app.Personal;
                // InitPanel(pages, 1, 2) leaves children 1 and 2 of the first five active. A
                // second call starting at the last child leaves those five children unchanged.
                ut.InitPanel(pages, 1, 2);
                Assert.Equal(new[] { false, true, true, false, false }, Active(pages, 5));
                ut.InitPanel(pages, pages.childCount - 1, 2);
                Assert.Equal(new[] { false, true, true, false, false }, Active(pages, 5));
                Transform grid = app.Personal.Find("PersonalIndentSuperPanel/AllIndentSV/Grid");
                GameObject row = app.Personal.Find("PersonalIndentSuperPanel/NullIndentItem").gameObject;
                // AddChild returns an active copy placed under grid. After three copies,
                // ClearChild(grid, 1) leaves one child, which is visible only after a frame
                // because Unity removes destroyed children at the end of the frame.
                GameObject copy = ut.AddChild(grid.gameObject, row);
                Assert.True(copy.activeSelf);
                ut.AddChild(grid.gameObject, row);
                ut.AddChild(grid.gameObject, row);
                Assert.Equal(3, grid.childCount);
                ut.ClearChild(grid, 1);
                s.Frames(1);
                Assert.Equal(1, grid.childCount);

                bool? ok = null;
                Texture2D tex = null;
                // The callback receives a success flag and the texture: an existing PNG gives true
                // with a texture, and a missing file gives false.
                ut.LoadTexture2DByPath("http://" + s.Host.Address + "/files/goods_101.png", (b, t) => { ok = b; tex = t; });
                Assert.True(s.Until(() => ok.HasValue));
                Assert.True(ok.Value);
                Assert.NotNull(tex);
                ok = null;
                ut.LoadTexture2DByPath("http://" + s.Host.Address + "/files/nothing.gif", (b, t) => ok = b);
                Assert.True(s.Until(() => ok.HasValue));
                Assert.False(ok.Value);

                // The Long duration routes the tip to the long alert call in the output log.
                ut.ShowTip("你好", AlertViewDuration.Long);
                Assert.Contains("ShowAlertView_L(\"你好\")", s.Output);
            }
        }

        [Fact]
        public void F2_ToggleShowsItsOnOrOffObjectAndUiPrefabsComeFromResources()
        {
            using (Stage s = new Stage())
            {
                App app = new App(s);
                s.LogIn();
                App.Tab(app, "PersonalCenterBtn").GetComponent<Toggle>().isOn = true;
                Stage.Click(app.Personal, "PersonalCenterPanel/Bg/SettingBtn");
                Transform tog = app.Personal.Find("PersonalSettingPanel/Bg/ReceiptPushTog");
                // The toggle is switched by a Stage command, and its On and Off children follow
                // its state.
                s.Run("toggle AppCanvas/DesignerPersonalCenterPanel/PersonalSettingPanel/Bg/ReceiptPushTog on");
                Assert.True(tog.Find("On").gameObject.activeSelf);
                Assert.False(tog.Find("Off").gameObject.activeSelf);
                s.Run("toggle AppCanvas/DesignerPersonalCenterPanel/PersonalSettingPanel/Bg/ReceiptPushTog off");
                Assert.False(tog.Find("On").gameObject.activeSelf);
                Assert.True(tog.Find("Off").gameObject.activeSelf);

                // GetUiObjByUiType returns the asset loaded from Resources under UIPrefabs, the
                // same object Resources.Load returns, and null for ResourcesUiType.Null.
                GameObject prefab = ResourcesManager.instance.GetUiObjByUiType(ResourcesUiType.ChatMyTextItemUI);
                Assert.Equal("ChatMyTextItemUI", prefab.name);
                Assert.Same(prefab, Resources.Load("UIPrefabs/ChatMyTextItemUI"));
                Assert.Null(ResourcesManager.instance.GetUiObjByUiType(ResourcesUiType.Null));
            }
        }

        [Fact]
        public void F3_MainTabsShowTheirPanelsAndAskTheServer()
        {
            using (Stage s = new Stage())
            {
                App app = new App(s);
                // The pref is stored as the text "True", matching the bridge's AutoLogin flag.
                Assert.Equal("True", PlayerPrefs.GetString("isAutoLogin"));
                Assert.True(s.Bridge.AutoLogin);

                // Before login, the personal tab opens its panel and also raises the login panel
                // on its main page. The selected tab's label is coloured (223, 172, 63).
                App.Tab(app, "PersonalCenterBtn").GetComponent<Toggle>().isOn = true;
                Assert.Equal("PersonalCenterBtn", MyAppController.instance.SelectBtn);
                Assert.True(app.Personal.gameObject.activeSelf);
                Assert.True(app.Login.gameObject.activeSelf);
                Assert.True(app.Login.Find("LoginMainP").gameObject.activeSelf);
                Assert.Equal(new Color32(223, 172, 63, 255), (Color32)app.MenuBar.Find("PersonalCenterBtn/Label").GetComponent<Text>().color);

                // After login, the collect tab hides the personal panel and fills its Grid from
                // the server, and the personal label turns to (98, 98, 98).
                s.LogIn();
                App.Tab(app, "CollectBtn").GetComponent<Toggle>().isOn = true;
                Assert.False(app.Personal.gameObject.activeSelf);
                Assert.True(app.Collect.gameObject.activeSelf);
                Assert.True(s.Until(() => app.Collect.Find("Grid").childCount > 0));
                Assert.Equal(new Color32(98, 98, 98, 255), (Color32)app.MenuBar.Find("PersonalCenterBtn/Label").GetComponent<Text>().color);

                // The friends request is detected through the bridge's static return event, and
                // the handler is removed again afterwards.
                bool friends = false;
                OnShowFriendsReturn seen = (a, b, c, d, e) => friends = true;
                TbServerBridge._OnShowFriendsReturn += seen;
                App.Tab(app, "MessageBtn").GetComponent<Toggle>().isOn = true;
                Assert.True(app.Message.Find("MessageMainPanel").gameObject.activeSelf);
                Assert.False(app.Message.Find("MessageChatPanel").gameObject.activeSelf);
                Assert.True(s.Until(() => friends));
                TbServerBridge._OnShowFriendsReturn -= seen;

                // The design tab shows its panel and hides the message panel.
                App.Tab(app, "DesignMyHomeBtn").GetComponent<Toggle>().isOn = true;
                Assert.True(app.Root.Find("DesignMyHomePanel").gameObject.activeSelf);
                Assert.False(app.Message.gameObject.activeSelf);
            }
        }

        [Fact]
        public void F3_NetworkLossAndReturnAreShownAsTips()
        {
            using (Stage s = new Stage(true, false))
            {
                // The start asks for these two lists; while one is in flight the bridge sends no second one, so the server
                // stops only once both are answered.
                int answered = 0;
                OnGetRoomStyleListReturn rooms = (a, b, c, d) => answered++;
                OnGetDesignStyleListReturn styles = (a, b, c, d) => answered++;
                TbServerBridge._onGetRoomStyleListReturn += rooms;
                TbServerBridge._onGetDesignStyleListReturn += styles;
                Assert.True(s.Until(() => answered == 2));
                TbServerBridge._onGetRoomStyleListReturn -= rooms;
                TbServerBridge._onGetDesignStyleListReturn -= styles;
                App app = new App(s);
                // With the server stopped, a list request must produce the network-error tip.
                s.Host.Server.Stop();
                s.Bridge.Tb_GetRoomTypeList();
                Assert.True(s.Until(() => s.Saw("网络出错")));
                // A second server is started and its port is handed to the bridge. The next
                // request must bring the network-restored tip.
                StandInServer.ServerStandIn again = StandInServer.ServerStandIn.Start(0);
                s.Bridge.Set_ServerIp("127.0.0.1:" + again.Port);
                s.Bridge.Tb_GetDesignTypeList();
                Assert.True(s.Until(() => s.Saw("网络恢复")));
                again.Stop();
            }
        }

        /// <summary>
        /// Returns the active flags of the first n children in order; GetChild throws if there are
        /// fewer than n.
        /// </summary>
        static bool[] Active(Transform p, int n)
        {
            bool[] a = new bool[n];
            for (int i = 0; i < a.Length; i++)
            {
                a[i] = p.GetChild(i).gameObject.activeSelf;
            }
            return a;
        }
    }
}
