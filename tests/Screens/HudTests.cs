/*
 * Tests the 3D scene's HUD, editor tool and settlement screens over a design loaded in native-UI
 * mode. Open builds a Stage without the Unity UI, runs the scene3d verb and waits for the bridge.
 * Unless told otherwise, it then logs in as the second test user and loads design 31, waiting for
 * the house and its products 101 and 104. Tests call screen methods and buttons directly, wait
 * with Until or fixed frame counts, and read tips and native calls from the Stage's output. Each
 * Stage is disposed by its using block, so every test starts from a fresh scene.
 */
using System.Collections.Generic;
using Oblavel;
using Oblavel.AssetBundleManager;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Screens
{
    // F21, F23, F28-F32: the 3D scene's HUD (Scene3D, EditorTool, HUDAnimator) over a loaded design, in the app's native-UI mode.
    public class HudTests
    {
        /// <summary>
        /// A design other than 31 waits for no products: TrueForAll over an empty array is true as
        /// soon as the house is loaded.
        /// </summary>
        static Stage Open(bool login = true, string design = "31", Start3DSceneOption option = Start3DSceneOption.Start_DesignSet)
        {
            Stage s = new Stage(false, true, "scene3d");
            if (login)
            {
                s.LogIn("13800000002", "222222");
            }
            if (design != null)
            {
                s.Open(design, option, design == "31" ? new[] { "101", "104" } : new string[0]);
            }
            return s;
        }

        /// <summary>
        /// Paths are relative to the Scene3D root; an empty path returns the root itself, which the
        /// help test uses.
        /// </summary>
        static Transform Ui(string path)
        {
            return Scene3D.Me.transform.Find(path);
        }

        /// <summary>
        /// JieSuanUI child 0 is the room summary, child 1 a room's goods and child 2 the panel
        /// shown once the cart is filled.
        /// </summary>
        [Fact]
        public void F21_SettlementListsRoomsAndGoodsThenFillsTheCart()
        {
            using (Stage s = Open())
            {
                Scene3D.Me.JieSuanBtn();
                Assert.True(Ui("JieSuanUI/0").gameObject.activeSelf);
                Assert.False(Ui("JieSuanUI/1").gameObject.activeSelf);
                Assert.Equal("￥3898.00", Stage.TextOf(Scene3D.Me.transform, "JieSuanUI/0/jiesuan/总价"));
                Transform rooms = Ui("JieSuanUI/0/Scroller");
                // Room rows fill in asynchronously, so the count is awaited rather than read at
                // once.
                Assert.True(s.Until(() => rooms.childCount == 1));
                Transform room = rooms.GetChild(0);
                Assert.Equal("客厅", Stage.TextOf(room, "House"));
                Assert.Equal("2", Stage.TextOf(room, "Quantity"));

                Stage.Click(room, "DetailBtn");
                Assert.True(Ui("JieSuanUI/1").gameObject.activeSelf);
                Assert.Equal("客厅详情", Stage.TextOf(Scene3D.Me.transform, "JieSuanUI/1/Top/Title"));
                Transform goods = Ui("JieSuanUI/1/Scroller");
                Assert.True(s.Until(() => goods.childCount == 2));
                Assert.Equal("2999.00", Stage.TextOf(goods.GetChild(0), "Price"));

                // Adding all goods shows the success panel and tip; going to settlement closes the
                // panel and writes the product ids as a comma-terminated list.
                Scene3D.Me.AddAllShoppingCart();
                Assert.True(s.Until(() => Ui("JieSuanUI/2").gameObject.activeSelf));
                Assert.Contains("加入购物车成功", s.Output);
                Scene3D.Me.GoToJieSuan();
                Assert.False(Ui("JieSuanUI").gameObject.activeSelf);
                Assert.Contains("101,104,", s.Output);
            }
        }

        [Fact]
        public void F21_SettlementWithNoGoodsOnlyTellsSo()
        {
            // With an empty scene the button only writes a tip; the check allows the panel to be
            // active as long as no room rows are listed.
            using (Stage s = Open(design: "501", option: Start3DSceneOption.Start_EmptyScene))
            {
                Scene3D.Me.JieSuanBtn();
                Assert.Contains("你没有添加任何家具", s.Output);
                Assert.False(Ui("JieSuanUI").gameObject.activeSelf && Ui("JieSuanUI/0").gameObject.activeSelf && Ui("JieSuanUI/0/Scroller").childCount > 0);
            }
        }

        [Fact]
        public void F23_CommentsAreCountedListedAndPosted()
        {
            // Runs without login or design so the not-logged-in path of AddComment can be checked
            // first.
            using (Stage s = Open(login: false, design: null))
            {
                EditorTool.Me.InitCommentData("101");
                Assert.True(s.Until(() => EditorTool.Me.CommentList.Count == 2));
                // The count shown in the button text is wrapped in rich-text colour tags.
                Assert.Equal("评论(<color=#FF0000FF>2</color>)", Stage.TextOf(EditorTool.Me.transform, "Comment/Text"));
                EditorTool.Me.Comment();
                Assert.True(Ui("MsgBox").gameObject.activeSelf);
                Transform grid = Ui("MsgBox/Scroller/Grid");
                // Two frames let the grid fill; the third grid child stays hidden while only two
                // comments exist.
                s.Frames(2);
                Assert.Equal("Colour as pictured.", grid.GetChild(0).GetComponent<MsgItemData>().UserComment.text);
                Assert.False(grid.GetChild(2).gameObject.activeSelf);
                // Avatars load asynchronously, so the sprite is awaited.
                Assert.True(s.Until(() => grid.GetChild(0).GetComponent<MsgItemData>().UserHead.sprite != null));

                Stage.Enter(Scene3D.Me.transform, "MsgBox/DownInputField/InputField", "很好看");
                EditorTool.Me.AddComment();
                // Without login, posting writes a tip and the native call that asks the app to
                // show its login view.
                Assert.Contains("你还没有登录", s.Output);
                Assert.Contains("U2A_UnityNeedLogInView", s.Output);
                s.LogIn();
                // Posting needs the user's info, which arrives after login, so it is awaited
                // first.
                Assert.True(s.Until(() => EditorTool.Me.MyInfo != null));
                bool posted = false;
                OnAddGoodsComment onPosted = (state, err, msg, id) => posted = true;
                TbServerBridge._onAddGoodsComment += onPosted;
                EditorTool.Me.AddComment();
                // These checks run before the server callback is awaited, so the input, the list
                // of three and the header text must all be updated locally when the comment is
                // posted.
                Assert.Equal("", Scene3D.Me.transform.Find("MsgBox/DownInputField/InputField").GetComponent<InputField>().text);
                Assert.Equal(3, EditorTool.Me.CommentList.Count);
                Assert.Equal("用户评论 (<color=#FF0000FF>3</color>)", Stage.TextOf(Scene3D.Me.transform, "MsgBox/UpText"));
                s.Frames(2);
                Assert.Equal("很好看", grid.GetChild(0).GetComponent<MsgItemData>().UserComment.text);
                Assert.Contains("评论成功！", s.Output);
                Assert.True(s.Until(() => posted));
                TbServerBridge._onAddGoodsComment -= onPosted;
                // Fetching again shows the server stored the comment first in the list.
                EditorTool.Me.InitCommentData("101");
                Assert.True(s.Until(() => EditorTool.Me.CommentList.Count == 3 && EditorTool.Me.CommentList[0].CommentContent == "很好看"));
            }
        }

        [Fact]
        public void F23_CommentBoxOnTheScrollerListsAndPostsComments()
        {
            // Logged in with no design; the wait covers both the comments and the user's info
            // needed to post.
            using (Stage s = Open(design: null))
            {
                EditorTool.Me.InitCommentData("101");
                Assert.True(s.Until(() => EditorTool.Me.CommentList.Count == 2 && EditorTool.Me.MyInfo != null));
                EditorTool.Me.Comment();
                // This comment box lists rows under the Lazy scroller, named by index, so the
                // first row is found as "0".
                Transform scroller = Scene3D.Me.transform.Find("MsgBox/Lazy/Scroller");
                s.Frames(3);
                Assert.Equal(2, scroller.transform.childCount);
                Assert.Equal("Colour as pictured.", Stage.TextOf(scroller.transform.Find("0"), "Comment"));

                bool posted = false;
                OnAddGoodsComment onPosted = (state, err, msg, id) => posted = true;
                TbServerBridge._onAddGoodsComment += onPosted;
                Stage.Enter(Scene3D.Me.transform, "MsgBox/DownInputField/InputField", "颜色不错");
                Stage.Click(Scene3D.Me.transform, "MsgBox/Lazy/Send");
                s.Frames(3);
                // The new comment takes index 0 with the poster's name, checked before the server
                // callback is awaited.
                Assert.Equal("颜色不错", Stage.TextOf(scroller.transform.GetChild(0), "Comment"));
                Assert.Equal("Chen Jing", Stage.TextOf(scroller.transform.GetChild(0), "Name"));
                Assert.True(s.Until(() => posted));
                TbServerBridge._onAddGoodsComment -= onPosted;
                EditorTool.Me.InitCommentData("101");
                Assert.True(s.Until(() => EditorTool.Me.CommentList.Count == 3));
            }
        }

        [Fact]
        public void F28_ResetPutsTheDesignsProductsBackAndMyHomeOpensTheCityChooser()
        {
            using (Stage s = Open())
            {
                // The sofa is moved away from where the design puts it so the reset has something
                // to undo.
                TbProduct_Rep_Obj sofa = TbAssetsManager.Singleton.designSet_SceneData.All_Products_RepObjs().Find(p => p.P_ID == "101");
                sofa.SetTransform_Pos(new Vector3(4, 0, 4));
                Scene3D.Me.InitPosAndRot();
                // The reset is awaited and compared within 0.01 because it may take frames; the
                // design places the sofa at (1, 0, 2).
                Assert.True(s.Until(() => (sofa.P_MainAssetObject.transform.position - new Vector3(1, 0, 2)).magnitude < 0.01f));

                Stage.Click(Scene3D.Me.transform, "HUDButton/HudBtn/Inscene");
                // The home button instantiates the city chooser as a clone under the Scene3D root.
                Assert.NotNull(Scene3D.Me.transform.Find("ChangeCityPanelNew_Heng(Clone)"));
            }
        }

        [Fact]
        public void F28_ResetOfAnOwnEmptyDesignRemovesAllProducts()
        {
            using (Stage s = Open(design: "501", option: Start3DSceneOption.Start_EmptyScene))
            {
                // Opening design 501 as an empty scene marks it as a DIY project, where reset
                // clears products instead of restoring them.
                Assert.Equal(SceneOpe.diy_project, TSingleton<UtilParam>.Me.currentScene);
                TbAssetsManager.Singleton.AskToAdd_NewProduct("104", 9, 0, Vector3.zero, Vector3.zero, false);
                Assert.True(s.Until(() => TbAssetsManager.Singleton.AskToGet_ProductLists_InChannl(0).Count == 1));
                Scene3D.Me.InitPosAndRot();
                // The product added to channel 0 is gone after the reset.
                Assert.True(s.Until(() => TbAssetsManager.Singleton.AskToGet_ProductLists_InChannl(0).Count == 0));
            }
        }

        [Fact]
        public void F29_SaveNewSavesTheWorkAndShowsTheTip()
        {
            using (Stage s = Open(login: false))
            {
                // Saving logged out only writes a tip; the save panel must not open.
                Scene3D.Me.SaveProject();
                Assert.Contains("请登录后保存", s.Output);
                Assert.False(Ui("SaveProjectTip").gameObject.activeSelf && Ui("SaveProjectTip/NewOrOverRideProject").gameObject.activeSelf);
                s.LogIn("13800000002", "222222");
                // Both panels are hidden before saving again, so seeing them active proves
                // SaveProject opened them.
                Ui("SaveProjectTip").gameObject.SetActive(false);
                Ui("SaveProjectTip/NewOrOverRideProject").gameObject.SetActive(false);
                Scene3D.Me.SaveProject();
                Assert.True(Ui("SaveProjectTip").gameObject.activeSelf);
                Assert.True(Ui("SaveProjectTip/NewOrOverRideProject").gameObject.activeSelf);

                Stage.Enter(Scene3D.Me.transform, "SaveProjectTip/InputNewProjectName/ProjectText", "Oak living, v2");
                // Hidden first so the awaited success mark can only come from this save.
                Ui("SaveProjectTip/SuccessOrError/success").gameObject.SetActive(false);
                Scene3D.Me.SaveNewProject();
                Assert.True(s.Until(() => Ui("SaveProjectTip/SuccessOrError/success").gameObject.activeSelf));
                // Saving as new must store a fresh, non-empty work id rather than reuse design
                // 31's.
                Assert.NotEqual("31", TSingleton<UtilParam>.Me.newOrOverWrittenDesignWorkId);
                Assert.False(string.IsNullOrEmpty(TSingleton<UtilParam>.Me.newOrOverWrittenDesignWorkId));
                // After 160 frames the success mark and the whole tip close by themselves.
                s.Frames(160);
                Assert.False(Ui("SaveProjectTip/SuccessOrError/success").gameObject.activeSelf);
                Assert.False(Ui("SaveProjectTip").gameObject.activeSelf);
            }
        }

        [Fact]
        public void F29_AViewOnlyDesignCannotBeSaved()
        {
            using (Stage s = Open())
            {
                // A view-only design shows the no-edit mark instead of saving, and it hides again
                // within 160 frames.
                TSingleton<UtilParam>.Me.editOption = EditOption.View;
                Ui("SaveProjectTip/SuccessOrError/noEditor").gameObject.SetActive(false);
                Scene3D.Me.SaveProject();
                Assert.True(Ui("SaveProjectTip/SuccessOrError/noEditor").gameObject.activeSelf);
                s.Frames(160);
                Assert.False(Ui("SaveProjectTip/SuccessOrError/noEditor").gameObject.activeSelf);
            }
        }

        [Fact]
        public void F30_HelpPagesWalkModeAndExitTearTheSceneDown()
        {
            using (Stage s = Open())
            {
                Stage.Click(Ui(""), "HUDButton/HudBtn/Help");
                Assert.True(Ui("HelpUI").gameObject.activeSelf);
                Assert.True(Ui("HelpUI/0").gameObject.activeSelf);
                Assert.False(Ui("HelpUI/2").gameObject.activeSelf);
                // Help page buttons open their page alongside page 0; page 1 stays closed.
                Stage.Click(Ui(""), "HelpUI/0/Btn2");
                Assert.True(Ui("HelpUI/0").gameObject.activeSelf && Ui("HelpUI/2").gameObject.activeSelf);
                Assert.False(Ui("HelpUI/1").gameObject.activeSelf);

                // The panorama view hides the main root, shows the entity root with a scene entity
                // under the product root, and starts the rotate controller.
                Stage.Click(Ui(""), "ViewMode/quanjing");
                Assert.False(Util.MainRootObj.activeSelf);
                Assert.True(Util.EntityRoot.activeInHierarchy);
                Assert.NotNull(Util.EntityProductRoot.transform.Find("SceneEntity(Clone)"));
                Assert.True(RotateScaleController3D.Instance.isStart);

                TreeAnimator tree = AddEntity.Me.transform.Find("Tree").GetComponent<TreeAnimator>();
                tree.Load = true;
                // Expanding puts the tree at x 835; walk mode moves it back to 0 while Load stays
                // true.
                tree.ExpandTree();
                Assert.Equal(835f, ((RectTransform)tree.transform).anchoredPosition.x);
                Stage.Click(Ui(""), "ViewMode/manyou");
                Assert.True(tree.Load);
                Assert.Equal(0f, ((RectTransform)tree.transform).anchoredPosition.x);
                Scene3D.Me.ConvertVirtual();
                Assert.False(Util.EasyTouch.activeSelf);

                PlayerPrefs.SetString("1_客厅", "{\"x\":1}");
                // The exit button must not show the download panel; the actual exit hides the
                // scene and player, clears the permission, shrinks the tree to zero and asks the
                // app for its main UI.
                Scene3D.Me.Exit3DSceneBtn();
                Assert.False(LoadingPanel.Me.transform.Find("Download").gameObject.activeSelf);
                Scene3D.Me.Exit3DScene();
                Assert.False(Scene3D.Me.visible);
                Assert.False(Util.PlayerRoot.activeSelf);
                Assert.Null(TSingleton<UtilParam>.Me.current_3d_priv);
                Assert.Equal(Vector3.zero.x, AddEntity.Me.transform.Find("Tree").localScale.x);
                Assert.Contains("TbU2A_AskToShow_MainUI", s.Output);
            }
        }

        [Fact]
        public void F31_TheDesignsPermissionsShowAndHideTheHudAndEditorButtons()
        {
            using (Stage s = Open())
            {
                // The permission set arrives asynchronously; design 31 opens with the
                // recommended-design set.
                Assert.True(s.Until(() => TSingleton<UtilParam>.Me.current_3d_priv != null));
                Assert.Equal("推荐方案", TSingleton<UtilParam>.Me.current_3d_priv.name);
                Assert.True(Ui("EditorTool/Add").gameObject.activeSelf);
                Assert.False(Ui("EditorTool/Replace").gameObject.activeSelf);
                Assert.False(Ui("EditorTool/OneKeyLayout").gameObject.activeSelf);

                // With these permissions all nine HUD buttons are shown; the button name is passed
                // as the failure message.
                Scene3D.Me.BlockButton();
                foreach (string b in new[] { "Init", "QuickGo", "Save", "Share360", "Inscene", "jiesuan", "Help", "jietu", "Exit" })
                {
                    Assert.True(Ui("HUDButton/HudBtn/" + b).gameObject.activeSelf, b);
                }
                // Switching to brand permissions changes which editor buttons are shown, and
                // BlockButton then hides Save while keeping Exit.
                UIManagerController.Me.get_3d_priv(SceneOpe.brands_project, Scene3D._3dPriv_OpenStates.ShowExtent);
                Assert.True(s.Until(() => TSingleton<UtilParam>.Me.current_3d_priv.name == "品牌"));
                Assert.False(Ui("EditorTool/Remove").gameObject.activeSelf);
                Assert.False(Ui("EditorTool/Add").gameObject.activeSelf);
                Assert.True(Ui("EditorTool/Detail").gameObject.activeSelf);
                Assert.True(Ui("EditorTool/combine").gameObject.activeSelf);
                Assert.False(Ui("EditorTool/un-combine").gameObject.activeSelf);
                Scene3D.Me.BlockButton();
                Assert.False(Ui("HUDButton/HudBtn/Save").gameObject.activeSelf);
                Assert.True(Ui("HUDButton/HudBtn/Exit").gameObject.activeSelf);
                s.Frames(2);
                // After two frames the HUD animator reports its load state as true.
                Assert.True(Ui("HUDButton").GetComponent<HUDAnimator>().load);
            }
        }

        [Fact]
        public void F32_HudFadesTipsShowAndTheSpecialLayerFollows()
        {
            using (Stage s = Open(design: null))
            {
                CanvasGroup bar = Ui("HUDButton/HudBtn").GetComponent<CanvasGroup>();
                // The Save button is placed at x 300 and registered with the same value in the
                // HUD's button table before the bar is toggled.
                Ui("HUDButton/HudBtn/Save").GetComponent<RectTransform>().anchoredPosition = new Vector2(300, 0);
                Scene3D.Me.m_hud_btn[Ui("HUDButton/HudBtn/Save")] = 300;
                HUDAnimator hud = Ui("HUDButton").GetComponent<HUDAnimator>();
                s.Frames(1);
                hud.ShowOrHide();
                // The first toggle clears load and fades the bar in to alpha 1 within 15 frames;
                // the second fades it out to 0.
                Assert.False(hud.load);
                s.Frames(15);
                Assert.Equal(1f, bar.alpha, 3);
                hud.ShowOrHide();
                s.Frames(15);
                Assert.Equal(0f, bar.alpha, 3);

                // A tip raised through the global event shows its text in the tip panel.
                TSingletonX<UtilGlobalEvent>.Me.TriggerEvent((int)EVENT_TYPE.TIP_MESSAGE, "已保存");
                Assert.True(Ui("TipMessage").gameObject.activeSelf);
                Assert.Equal("已保存", Stage.TextOf(Scene3D.Me.transform, "TipMessage/Text"));
                // The tip image width is expected to be 60 per character plus 120: three
                // characters give 300.
                Assert.Equal(3 * 60 + 120, ((RectTransform)Ui("TipMessage/Image")).sizeDelta.x);
                // After 70 frames the tip is hidden again.
                s.Frames(70);
                Assert.False(Ui("TipMessage").gameObject.activeSelf);

                Transform special = Util.UICameraObject.transform.Find("Special3D");
                Special3D sp = special.GetComponent<Special3D>();
                // Turning the special layer on shows the Remove tool, hides the comment box and
                // enables the special camera, which takes the main camera's position within 5
                // frames.
                sp.visible = true;
                Assert.True(special.Find("SpecialLayer").gameObject.activeSelf);
                Assert.True(Ui("EditorTool/Remove").gameObject.activeSelf);
                Assert.False(Ui("MsgBox").gameObject.activeSelf);
                Assert.True(Util.SpecialCameraObj.activeSelf);
                Util.MainCameraObj.transform.position = new Vector3(1f, 2f, 3f);
                s.Frames(5);
                Assert.Equal(new Vector3(1f, 2f, 3f), Util.SpecialCameraObj.transform.position);
                sp.visible = false;
                Assert.False(Ui("EditorTool/Remove").gameObject.activeSelf);
                Assert.False(Util.SpecialCameraObj.activeSelf);
            }
        }

        [Fact]
        public void F20_ReplaceListsSameCategoryGoodsAndSwapsTheSelectedProduct()
        {
            using (Stage s = Open())
            {
                Transform ui = Ui("ReplaceUI");
                UIWarpContent warp = ui.Find("Scroll View/Viewport/Content").GetComponent<UIWarpContent>();

                TbProduct_Rep_Obj sofa = TbAssetsManager.Singleton.designSet_SceneData.All_Products_RepObjs().Find(p => p.P_ID == "101");
                // The sofa's object is set as the selected entity so the replace list is built for
                // its category.
                Util.SpecialEntity = sofa.P_MainAssetObject;
                object replaced = null;
                // Global event 107 receives the new product when a replacement is placed.
                TSingletonX<UtilGlobalEvent>.Me.RegisterEvent(107, o => replaced = o);
                EditorTool.Me.ReplaceBtn();
                Assert.True(ui.gameObject.activeSelf);
                // The replace panel opens at x -716.25 and lists three goods whose images load
                // asynchronously.
                Assert.Equal(-716.25f, ((RectTransform)ui).anchoredPosition3D.x);
                Assert.True(s.Until(() => warp.transform.childCount == 3));
                Transform item = warp.transform.GetChild(0);
                Assert.NotEqual("", Stage.TextOf(item, "Text"));
                Assert.StartsWith("S\n", Stage.TextOf(ui, "Title/Furniture/Text"));
                Assert.True(s.Until(() => item.Find("Image").GetComponent<Image>().sprite != null));

                Transform other = warp.transform.GetChild(1);
                string name = Stage.TextOf(other, "Text");
                Vector3 at = sofa.P_MainAssetObject.transform.position;
                // Choosing the second item fires event 107 with product 102, places a product with
                // that item's name at the sofa's position, then removes the sofa.
                other.GetComponent<Button>().onClick.Invoke();
                Assert.True(s.Until(() => replaced != null));
                Assert.Equal("102", ((TbProduct_Rep_Obj)replaced).P_ID);
                Assert.True(s.Until(() => TbAssetsManager.Singleton.designSet_SceneData.All_Products_RepObjs()
                    .Exists(p => p != sofa && p.P_ABData.P_Object_Name == name && p.P_MainAssetObject != null && (p.P_MainAssetObject.transform.position - at).magnitude < 0.01f)));
                Assert.True(s.Until(() => !TbAssetsManager.Singleton.designSet_SceneData.All_Products_RepObjs().Contains(sofa)));
                // Pressing the button again closes the panel.
                EditorTool.Me.ReplaceBtn();
                Assert.False(ui.gameObject.activeSelf);
            }
        }
    }
}
