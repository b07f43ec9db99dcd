/*
 * Drives the single-product showroom through a Stage test host. Each test opens a design or a bare
 * stage and sends an IndieShowProduct command through the bridge. It then clicks buttons under the
 * manager's Cancvas_SingleShow canvas and polls with Until for content that loads later. Several
 * things are shared between the steps: the singletons JhShowProInfoManager.Me and
 * RotateScaleController3D.Instance, and the Util roots. A product has to be shown before its
 * panels, grids or viewer values are read, and each Stage is disposed by its using block.
 */
using System.Collections.Generic;
using Oblavel;
using Oblavel.AssetBundleManager;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Screens
{
    // F22, F24-F27: the single-product showroom (JhShowProInfoManager, its info panel and change board, RotateScaleController3D).
    public class ShowroomTests
    {
        // The HUD over design 31, with the showroom's viewer (on the entity root) and the world root controller.
        static Stage Open(bool login = true)
        {
            // The flags are passed as they stand. Tests that need another setup ("roots",
            // "productdetails") build their own Stage instead of calling Open.
            Stage s = new Stage(false, true, "scene3d");
            if (login)
            {
                // Only the favourite and cart test passes login false, so it can check the
                // not-logged-in messages before it logs in by itself.
                s.LogIn("13800000002", "222222");
            }
            // Later tests look up products 101 and 104 in this design's product list, so both ids
            // passed here matter.
            s.Open("31", Start3DSceneOption.Start_DesignSet, "101", "104");
            return s;
        }

        static Transform Show(string path)
        {
            // Every path is relative to Cancvas_SingleShow, and the tests treat Show("") as that
            // canvas to check whether the showroom is open.
            return JhShowProInfoManager.Me.transform.Find("Cancvas_SingleShow/" + path);
        }

        [Fact]
        public void F24_F22_F27_AProductOpensAloneWithItsInfoAndChangeBoardThenCloses()
        {
            using (Stage s = Open())
            {
                // FromProductId passes no GameObject, only the id. The model loads under
                // EntityRoot/Product afterwards, which is why its child count is polled rather
                // than read at once.
                s.Bridge.TbCommand_To_IndieShowProduct(ProductShowOption.FromProductId, null, "101");
                Assert.True(Show("").gameObject.activeSelf);
                // Opening a show hides the "start" object, and closing it shows "start" again.
                Assert.False(JhShowProInfoManager.Me.transform.Find("start").gameObject.activeSelf);
                Assert.True(s.Until(() => GameObject.Find("EntityRoot/Product").transform.childCount == 1));
                Assert.True(RotateScaleController3D.Instance.isStart);

                // The info panel fills in later, so the name is awaited first. The other labels
                // keep their prefixes in front of the values.
                Assert.True(s.Until(() => Stage.TextOf(Show("ProductInfoBg"), "ProductNameTe") != ""));
                Assert.Equal("Oak sofa, two seats", Stage.TextOf(Show("ProductInfoBg"), "ProductNameTe"));
                Assert.StartsWith("品牌：", Stage.TextOf(Show("ProductInfoBg"), "BrandTe"));
                Assert.Equal("大小：2000x900x850", Stage.TextOf(Show("ProductInfoBg"), "SizeTe"));
                Assert.Equal("颜色：Natural Walnut", Stage.TextOf(Show("ProductInfoBg"), "ColorTe"));

                Transform groups = Show("GroupView/Grid");
                // The group grid fills asynchronously. Clicking its first entry is what fills the
                // date grid below.
                Assert.True(s.Until(() => groups.childCount > 0));
                Assert.True(Show("GroupView").gameObject.activeSelf);
                Stage.Click(groups, groups.GetChild(0).name);
                Transform dates = Show("DateView/Grid");
                Assert.True(s.Until(() => dates.childCount > 0));
                Assert.True(Show("DateView").gameObject.activeSelf);
                Assert.NotEqual("", dates.GetChild(0).GetComponentInChildren<Text>().text);
                // The first date's button is invoked directly rather than through Stage.Click.
                dates.GetChild(0).GetComponent<Button>().onClick.Invoke();

                // Closing must undo all three parts of opening: the canvas is hidden, start is
                // shown and the viewer stops.
                JhShowProInfoManager.Me.OnloseSingleViewed();
                Assert.False(Show("").gameObject.activeSelf);
                Assert.True(JhShowProInfoManager.Me.transform.Find("start").gameObject.activeSelf);
                Assert.False(RotateScaleController3D.Instance.isStart);
            }
        }

        // Before any design loads (WorldRoot still hidden) the back button closes a show and the next show opens; a design then
        // loads with the entity root (and its EntityManager, as `roots` places it) kept.
        [Fact]
        public void F24_H7_BackBeforeADesignLoadsClosesTheShowAndTheEntityRootOutlivesTheLoad()
        {
            // No design is opened here, so the show runs while WorldRoot is still hidden.
            using (Stage s = new Stage(false, true, "roots", "scene3d", "native_scene"))
            {
                // The same transform is read after the second show, so it must then hold only the
                // new product.
                Transform shown = Util.EntityProductRoot.transform;
                s.Bridge.TbCommand_To_IndieShowProduct(ProductShowOption.FromProductId, null, "110");
                Assert.True(s.Until(() => shown.childCount == 1));
                Stage.Click(Show(""), "SingleViewBackBtn");
                Assert.False(Show("").gameObject.activeSelf);
                Assert.True(JhShowProInfoManager.Me.transform.Find("start").gameObject.activeSelf);
                s.Bridge.TbCommand_To_IndieShowProduct(ProductShowOption.FromProductId, null, "106");
                // Waiting for both one child and the bed's clone name proves the first product was
                // replaced, not kept beside the new one.
                Assert.True(s.Until(() => shown.childCount == 1 && shown.GetChild(0).name == "bed_double(Clone)"));

                s.Open("33", Start3DSceneOption.Start_DesignSet, "105");
                // After design 33 loads, the entity root object is still the one EntityManager
                // lives on.
                Assert.Same(Util.EntityRoot, EntityManager.Me.gameObject);
                Assert.Equal(new Vector3(0, 0, 3), GameObject.Find("tv_cabinet(Clone)").transform.position);
            }
        }

        [Fact]
        public void F25_ShowroomButtonsOpenTheDetailPageAddToCartAndFavourite()
        {
            using (Stage s = Open(login: false))
            {
                s.Bridge.TbCommand_To_IndieShowProduct(ProductShowOption.FromProductId, null, "104");
                Stage.Click(Show(""), "ProductDetailsBtn");
                // Only the log text after the last "[native]" marker is searched, so the id must
                // be in the latest native call.
                Assert.Contains("104", s.Output.Substring(s.Output.LastIndexOf("[native]")));
                Stage.Click(Show(""), "AddToShoppingCartBtn");
                // Without a login, the cart and favourite buttons only print a login prompt.
                Assert.Contains("请登录..", s.Output);
                Stage.Click(Show(""), "CollectTog");
                Assert.Contains("请登录后在保存", s.Output);

                s.LogIn();
                Stage.Click(Show(""), "AddToShoppingCartBtn");
                Assert.True(s.Until(() => s.Saw("加入购物车成功")));

                CollectStateOption state = CollectStateOption.unknown;
                // state starts as unknown, so reaching NoCollection proves the handler ran.
                OnGetCollectState got = (a, b, c, st) => state = st;
                TbServerBridge._onGetCollectState += got;
                s.Bridge.Tb_GetCollectState(null, null, "104");
                Assert.True(s.Until(() => state == CollectStateOption.NoCollection));
                Assert.True(s.Until(() => Main_ProductDetails.GetInstance().ThisCollectState == CollectStateOption.NoCollection));
                // The flag is cleared first, so the assert after the click shows that this click
                // set it.
                JhShowProInfoManager.Me.IsCollectClick = false;
                Stage.Click(Show(""), "CollectTog");
                Assert.True(JhShowProInfoManager.Me.IsCollectClick);
                Assert.True(s.Until(() => state == CollectStateOption.HasCollection));
                // The handler sits on a static event and would outlive this stage if it were not
                // removed.
                TbServerBridge._onGetCollectState -= got;

                GameObject door = Util.SceneRoot.transform.Find("men/zhandian-2").gameObject;
                // Handing a door object to the manager moves the player onto the door's position
                // and sets the tree animator's Load flag.
                JhShowProInfoManager.Me.GetDoorIDAndName(door);
                Assert.Equal(door.transform.position, Util.PlayerRoot.transform.position);
                Assert.True(AddEntity.Me.transform.Find("Tree").GetComponent<TreeAnimator>().Load);
            }
        }

        [Fact]
        public void F27_RelatedGoodsOfADesignsProductAreListedAndOpened()
        {
            using (Stage s = Open())
            {
                // Product 101 is taken from the design itself, so the show below starts from its
                // existing scene object.
                TbProduct_Rep_Obj inDesign = TbAssetsManager.Singleton.designSet_SceneData.All_Products_RepObjs().Find(p => p.P_ID == "101");
                Util.EntityRoot.SetActive(true);
                // FromGameObject is the reverse of FromProductId: the scene object is passed and
                // the id is null.
                s.Bridge.TbCommand_To_IndieShowProduct(ProductShowOption.FromGameObject, inDesign.P_MainAssetObject, null);
                Assert.True(Show("").gameObject.activeSelf);
                Transform related = Show("EquipView/Grid");
                Assert.True(s.Until(() => related.childCount > 0));
                Assert.True(EquipView.isShow);
                Transform first = related.GetChild(0);
                Assert.NotEqual("", Stage.TextOf(first, "Text"));
                // Related-goods thumbnails load after the list, so their sprite is polled.
                Assert.True(s.Until(() => first.Find("Image/ShowIma").GetComponent<Image>().sprite != null));
                Transform shown = GameObject.Find("EntityRoot/Product").transform;
                first.GetComponent<Button>().onClick.Invoke();
                // StartsWith allows for a suffix after the prefab name, such as "(Clone)".
                Assert.True(s.Until(() => shown.childCount == 1 && shown.GetChild(0).name.StartsWith("sofa_oak_3")));
            }
        }

        [Fact]
        public void F26_TheViewerFramesTheProductAndTheMouseTurnsIt()
        {
            using (Stage s = Open())
            {
                s.Bridge.TbCommand_To_IndieShowProduct(ProductShowOption.FromProductId, null, "104");
                Transform shown = GameObject.Find("EntityRoot/Product").transform;
                Assert.True(s.Until(() => shown.childCount == 1 && RotateScaleController3D.Instance.isStart));
                RotateScaleController3D viewer = RotateScaleController3D.Instance;
                // Zoom limits are derived from Dis. For example, with Dis 4 the minimum is 1, the
                // maximum is 7 and the camera sits at local z -4, compared to three decimals.
                Assert.True(viewer.Dis > 0);
                Assert.Equal(viewer.Dis * 0.25f, viewer._minDistance, 3);
                Assert.Equal(viewer.Dis * 1.75f, viewer._maxDistance, 3);
                Assert.Equal(-viewer.Dis, viewer.MainCamera.localPosition.z, 3);
                float before = shown.eulerAngles.y;
                // Thirty frames of held left button with Mouse X at 2 must turn the product by
                // more than the one-decimal tolerance checked below.
                for (int i = 0; i < 30; i++)
                {
                    Input.SetMouseButton(0, true);
                    Input.SetAxis("Mouse X", 2f);
                    s.Frames(1);
                }
                // The button and axis are cleared before the assert, so no further turning follows
                // the loop.
                Input.SetMouseButton(0, false);
                Input.SetAxis("Mouse X", 0f);
                Assert.NotEqual(before, shown.eulerAngles.y, 1);

            }
        }

        [Fact]
        public void F24_F26_ASelectedProductsDetailShowsItAloneAndTheNativeDetailSwitchMovesItsList()
        {
            using (Stage s = Open())
            {
                TbProduct_Rep_Obj table = TbAssetsManager.Singleton.designSet_SceneData.All_Products_RepObjs().Find(p => p.P_ID == "104");
                // Both the selected entity and its sub-object point at the table, as the Detail
                // button expects before it opens the show.
                Util.SpecialEntity = table.P_MainAssetObject;
                Util.SpecialSubObj = table.P_MainAssetObject;
                Stage.Click(Scene3D.Me.transform, "EditorTool/Detail");
                Assert.True(s.Until(() => RotateScaleController3D.Instance.isStart));
                // Showing a selected product moves its existing object under the entity product
                // root instead of loading a copy.
                Assert.Same(Util.EntityProductRoot.transform, table.P_MainAssetObject.transform.parent);
                Assert.True(Show("").gameObject.activeSelf);
                Assert.Contains("U2A_OpenGoodsDetail(\"104\", true)", s.Output);

                NguiListHelper list = GameObject.Find("UIManagerController").transform.Find("Horizontal(Clone)/Scroll View/Grid").GetComponent<NguiListHelper>();
                // The native detail switch hides both list backgrounds when true and restores both
                // when false.
                s.Run("TbHomeBarNativeObj OnShowOrHideDetail true");
                Assert.False(list.bg.enabled || list.bgLI.enabled);
                s.Run("TbHomeBarNativeObj OnShowOrHideDetail false");
                Assert.True(list.bg.enabled && list.bgLI.enabled);

                // The back button both hides the canvas and stops the viewer.
                Stage.Click(Show(""), "SingleViewBackBtn");
                Assert.False(RotateScaleController3D.Instance.isStart);
                Assert.False(Show("").gameObject.activeSelf);
            }
        }

        [Fact]
        public void F22_TheDetailPanelSlidesInWithTheProductsFiguresAndPhotos()
        {
            using (Stage s = new Stage(false, true, "productdetails"))
            {
                Transform panel = Util.UICameraObject.transform.Find("ProductDetailsPanel");
                ProductDetailsPanelAnimation anim = panel.GetComponent<ProductDetailsPanelAnimation>();
                // One frame passes before expanding, so the panel's own start-up runs first.
                s.Frames(1);
                anim.ExpandProductDetails("101");
                // Load is still false right after the call, because the figures and photos arrive
                // later.
                Assert.False(anim.Load);
                Assert.True(s.Until(() => Stage.TextOf(panel, "Content/Scheme/DownDivision/产品参数/产品尺寸/text") != ""));
                Assert.Equal("2000x900x850", Stage.TextOf(panel, "Content/Scheme/DownDivision/产品参数/产品尺寸/text"));
                Assert.StartsWith("立刻购买/￥", Stage.TextOf(panel, "Content/Scheme/DownDivision/产品参数/立刻购买Btn/text"));
                // The panel slides in until its anchored y reaches 0 or more.
                Assert.True(s.Until(() => ((RectTransform)panel).anchoredPosition.y >= 0));
                Transform photos = panel.Find("Content/Scheme/UpDivision/Goods_Thumb/Grid");
                Assert.True(photos.childCount > 0);
                Assert.True(s.Until(() => photos.GetChild(0).GetComponent<Image>().sprite != null));
                // Passing null collapses the panel, which slides down to y -800 or lower.
                anim.ExpandProductDetails(null);
                Assert.True(s.Until(() => ((RectTransform)panel).anchoredPosition.y <= -800));
            }
        }
    }
}
