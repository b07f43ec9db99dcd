// Area G (VR mode), Mojing headset: entering and leaving VR, events, menus, gaze.
using MojingSample.CrossPlatformInput.MojingInput;
using Oblavel;
using Oblavel.AssetBundleManager;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Vr
{
    public class MojingTests
    {
        // G1: the 3D scene's VR button (Scene3D.ConvertVirtual) turns the Mojing rig, the centre cross and the VR UI on; Escape
        // leaves VR and gives the 3D view back.
        [Fact]
        public void G1_EnterAndLeaveMojingVr()
        {
            using (VrScene s = new VrScene())
            {
                s.EnterVr();
                Scene3D scene = Scene3D.Me;
                Assert.True(UtilParam.Me.VrMode);
                Assert.True(VrScene.Place("WorldRoot/MojingRoot/MojingMain").activeSelf);
                Assert.False(VrScene.Place("WorldRoot/Player/Camera").activeSelf);
                Assert.True(VrScene.Place("WorldRoot/Player").GetComponent<Mojing1stController>().enabled);
                Assert.True(VrScene.Place("UIRoot/VRMenu").activeSelf);
                Assert.True(VrScene.Place("UIRoot/Vr3DUI").activeSelf);
                Assert.False(scene.gameObject.activeSelf);
                Assert.False(Util.EasyTouch.activeSelf);
                GameObject cross = FollowCemeraCenterCross.Me.gameObject;
                Assert.Same(VrScene.Place(VrScene.Head).transform, cross.transform.parent);
                Assert.Equal(2, cross.GetComponentsInChildren<Canvas>(true).Length);
                Assert.Same(VrScene.Place(VrScene.Head + "/VR Camera Right").GetComponent<Camera>(), cross.transform.GetChild(cross.transform.childCount - 1).GetComponent<Canvas>().worldCamera);

                VrScene.Key(KeyCode.Escape);
                s.Host.Frames(1);
                Assert.False(UtilParam.Me.VrMode);
                Assert.False(VrScene.Place("WorldRoot/MojingRoot/MojingMain").activeSelf);
                Assert.True(VrScene.Place("WorldRoot/Player/Camera").activeSelf);
                Assert.False(VrScene.Place("WorldRoot/Player").GetComponent<Mojing1stController>().enabled);
                Assert.False(VrScene.Place("UIRoot/VRMenu").activeSelf);
                Assert.True(scene.gameObject.activeSelf);
                Assert.True(Util.EasyTouch.activeSelf);
            }
        }
    
        // G2: in the loaded design, the controller's laser on coffee table 104 and the K key select it (SelectProductEntity: extent shown,
        // furniture menu); menu item 0 (move/rotate) then turns it in 15° steps by the controller's x axis (ProductRotation,
        // RotationAngle shown) and carries it to where the laser meets the floor.
        [Fact]
        public void G2_SelectRotateAndMoveFurnitureByEvents()
        {
            using (VrScene s = new VrScene())
            {
                s.EnterVr(new Vector3(2.5f, 0, 2f));
                GameObject table = VrScene.HouseProduct("104");
                VrScene.LookAt(table);
                s.Host.Frames(2);
                Assert.True(VrController.Me.RayDown);

                VrScene.Key(KeyCode.K);
                s.Host.Frames(2);
                Assert.Same(table, Util.SpecialEntity);
                Assert.Equal(LayerMask.NameToLayer("SelectedEntity"), table.layer);
                Assert.Equal("104", VrController.Me.ObjID);
                Assert.True(VrScene.Place("UIRoot/VRMenu/Menu/MainMenu").activeSelf);
                s.Host.Frames(20);
                Assert.True(VrUiEvent.instance.firstMenuOpen);

                VrScene.Key(KeyCode.I);
                MojingInputManager.Instance.x = 5f;
                s.Host.Frames(2);
                MojingInputManager.Instance.x = 0f;
                Assert.True(VrController.Me.VrMoveObject);
                Assert.Equal(345f, table.transform.eulerAngles.y, 2);
                Assert.Equal("345", VrScene.Place(VrScene.Head + "/Canvas/VRMoveAndRotation/Text").GetComponent<Text>().text);
                Assert.Equal(0f, table.transform.position.y, 3);

                VrScene.LookAt(new Vector3(1.5f, 0, 0.5f));
                s.Host.Frames(2);
                Assert.Equal(1.5f, table.transform.position.x, 2);
                Assert.Equal(0.5f, table.transform.position.z, 2);
                Assert.Equal(0f, table.transform.position.y, 3);
            }
        }

        // G4: with the furniture menu open, the Mojing controller's UP/DOWN move the highlight, OK presses the item (0: move),
        // K (with the laser on the floor) ends the move and closes the selection; the keys do the same (arrows, L closes) and
        // C on the controller returns from the menu to the scene.
        [Fact]
        public void G4_DriveTheMenusWithControllerAndKeys()
        {
            using (VrScene s = new VrScene())
            {
                GameObject sofa = s.SelectSofa();
                InputManagerMenu input = VrScene.Place("UIRoot/VrUiEvent").GetComponent<InputManagerMenu>();
                Assert.True(input.enabled);
                Assert.False(VrScene.Place("WorldRoot/MojingRoot/IntegrateInputManager").GetComponent<MojingInputManager>().enabled);

                MenuController menu = VrScene.Place("UIRoot/VRMenu/Menu").GetComponent<MenuController>();
                s.Button("UP");
                Assert.Equal(4, MenuController.buttonCurIndex);
                Assert.Equal(1f, menu.Button_Object[4].GetComponent<CanvasGroup>().alpha);
                Assert.Equal(0.5f, menu.Button_Object[0].GetComponent<CanvasGroup>().alpha);
                s.Button("DOWN");
                Assert.Equal(0, MenuController.buttonCurIndex);
                s.Button("OK");
                Assert.True(VrController.Me.VrMoveObject);
                Assert.False(VrUiEvent.instance.firstMenuOpen);
                Assert.True(VrScene.Place(VrScene.Head + "/Canvas/VRMoveAndRotation").activeSelf);

                VrScene.Key(KeyCode.K);
                s.Host.Frames(1);
                Assert.False(VrController.Me.VrMoveObject);
                Assert.Null(Util.SpecialEntity);
                Assert.False(VrScene.Place(VrScene.Head + "/Canvas/VRMoveAndRotation").activeSelf);

                VrScene.LookAt(sofa);
                s.Host.Frames(1);
                VrScene.Key(KeyCode.K);
                s.Host.Frames(20);
                Assert.Same(sofa, Util.SpecialEntity);
                VrScene.Key(KeyCode.UpArrow);
                s.Host.Frames(1);
                Assert.Equal(4, MenuController.buttonCurIndex);
                VrScene.Key(KeyCode.L);
                s.Host.Frames(1);
                Assert.False(VrUiEvent.instance.firstMenuOpen);
                Assert.Null(Util.SpecialEntity);
                Assert.False(input.enabled);

                VrScene.Key(KeyCode.K);
                s.Host.Frames(20);
                Assert.True(VrUiEvent.instance.firstMenuOpen);
                s.Button("C");
                Assert.False(VrUiEvent.instance.firstMenuOpen);
                Assert.False(VrScene.Place("UIRoot/VRMenu/Menu/MainMenu").activeSelf);
                Assert.Equal(LayerMask.NameToLayer("Entity"), sofa.layer);
                Assert.True(UtilParam.Me.VrMode);
            }
        }

        // G5: the furniture menu opens before the head with the product's favourite state (is_collected: the user keeps sofa
        // 101); item 2 shows the detail panel (goods_detail: name, brand, price; on sale, so the cart button shows); item 3
        // takes it out of the favourites (delete_collected_goods, then the state is read again); item 4 deletes it and closes
        // the menu: the asset manager drops it and the sofa goes from the scene.
        [Fact]
        public void G5_FurnitureContextMenu()
        {
            using (VrScene s = new VrScene())
            {
                s.LogIn();
                GameObject sofa = s.SelectSofa();
                Transform plane = VrScene.Place("UIRoot/VRMenu/Menu/MainMenu").transform;
                Transform head = VrController.Me.CenterCamera.transform.parent;
                Assert.Equal(head.TransformPoint(new Vector3(0.36f, 0, 1.2f)), plane.position);
                Text collect = VrScene.Place("UIRoot/VRMenu/Menu/MainMenu/FurnitureCollect/Text").GetComponent<Text>();
                Assert.True(s.Host.Until(() => collect.text == "已收藏"));

                VrScene.Key(KeyCode.UpArrow);
                s.Host.Frames(1);
                VrScene.Key(KeyCode.UpArrow);
                s.Host.Frames(1);
                VrScene.Key(KeyCode.UpArrow);
                s.Host.Frames(1);
                Assert.Equal(2, MenuController.buttonCurIndex);
                string info = "UIRoot/VRMenu/Menu/MainMenu/FurnitureInformation/";
                Assert.True(VrScene.Place(info + "VrProductInfoBg").activeSelf);
                Text price = VrScene.Place(info + "VrProductInfoBg/ShopPriceTe").GetComponent<Text>();
                Assert.True(s.Host.Until(() => price.text == "价格 ￥2999.00"));
                Assert.Equal("品牌：Oak & Co", VrScene.Place(info + "VrProductInfoBg/BrandTe").GetComponent<Text>().text);
                Assert.True(VrScene.Place(info + "AddToShoppingCartBtn").activeSelf);
                Assert.False(VrScene.Place(info + "NotForSale").activeSelf);

                VrScene.Key(KeyCode.DownArrow);
                s.Host.Frames(1);
                Assert.False(VrScene.Place(info + "VrProductInfoBg").activeSelf);
                VrScene.Key(KeyCode.I);
                Assert.True(s.Host.Until(() => collect.text == "收藏"));

                VrScene.Key(KeyCode.DownArrow);
                s.Host.Frames(1);
                VrScene.Key(KeyCode.I);
                s.Host.Frames(1);
                Assert.False(VrUiEvent.instance.firstMenuOpen);
                Assert.False(plane.gameObject.activeSelf);
                Assert.True(VrController.Me.ShowEntityUI);
                Assert.Null(VrScene.HouseProduct("101"));
                Assert.True(s.Host.Until(() => sofa == null));
            }
        }

        // G6: the menu's replace item lists the goods of the sofa's category (goods_list, cat 11: three sofas) in the second
        // menu; RIGHT enters it, DOWN moves along (the list scrolls), OK puts the chosen sofa into the scene at the old one's
        // place (TbAssetsManager.AskToAdd_NewProduct, with the old one's layout type; it loads there) and removes the old one;
        // back in the scene (C, C) the new sofa is selected by the laser.
        [Fact]
        public void G6_ReplacementList()
        {
            using (VrScene s = new VrScene())
            {
                GameObject sofa = s.SelectSofa();
                Vector3 place = sofa.transform.position;
                s.Button("DOWN");
                Assert.Equal(1, MenuController.buttonCurIndex);
                VRMainMenu menu = VRMainMenu.Instance;
                Assert.True(s.Host.Until(() => menu.VrGoodsList.Count == 3));
                Transform content = RF_GridLogic.Instance.Content.transform;
                s.Host.Frames(2);
                Assert.True(content.gameObject.activeSelf);
                Assert.Equal("Oak sofa, two seats", content.Find("0").GetComponent<VRGoodsListItem>().childText.text);
                Assert.True(content.Find("2").gameObject.activeSelf);
                Assert.False(content.GetChild(3).gameObject.activeSelf);

                s.Button("RIGHT");
                Assert.True(SecondUiController.show_flag);
                Assert.Equal(0, SecondUiController.instance.ButtonCurIndex);
                float y = content.GetComponent<RectTransform>().anchoredPosition.y;
                s.Button("DOWN");
                Assert.Equal(1, SecondUiController.instance.ButtonCurIndex);
                Assert.Equal(1f, content.Find("1").GetComponent<CanvasGroup>().alpha);
                Assert.Equal(y + 65f, content.GetComponent<RectTransform>().anchoredPosition.y);

                s.Button("OK");
                TbProduct_Rep_Obj added = TbAssetsManager.Singleton.AskToGet_AllProductsLists().Find(p => p.P_ID == "102");
                Assert.NotNull(added);
                Assert.Equal(11, added.P_LayoutType);
                Assert.True(s.Host.Until(() => added.P_MainAssetObject != null));
                Assert.Equal(place, added.P_MainAssetObject.transform.position);
                Assert.Null(VrScene.HouseProduct("101"));
                Assert.True(s.Host.Until(() => sofa == null));

                s.Button("C");
                s.Button("C");
                VrScene.LookAt(added.P_MainAssetObject);
                s.Host.Frames(2);
                VrScene.Key(KeyCode.K);
                s.Host.Frames(2);
                Assert.Same(added.P_MainAssetObject, Util.SpecialEntity);
                Assert.Equal("102", VrController.Me.ObjID);
            }
        }

        // G7: the dwell-button menu (VRNewMainMenu under the UI camera), initialised with the selected item when the furniture
        // menu opens: a button's frame animation (LoadingImage) plays while the gaze rests on it and fires its action at the end:
        // collect (the user's favourite sofa 101 taken out with its id, then the icons), collect again on a second dwell (put
        // back), rotate (the rotation read-out shows), delete (the menu closes).
        [Fact]
        public void G7_DwellButtonMenu()
        {
            using (VrScene s = new VrScene())
            {
                string menu = Program.VrDwellMenuPath;
                Program.Execute("vrdwellmenu");
                GameObject notCollect = VrScene.Place(menu + "/Panel/CollectionBtn/Icon_NotCollect");
                GameObject hasCollect = VrScene.Place(menu + "/Panel/CollectionBtn/Icon_HasCollect");
                s.LogIn();
                s.SelectSofa();
                Assert.Equal("101", VRNewMainMenu.Instance.Obj_ID);
                Assert.True(s.Host.Until(() => hasCollect.activeSelf && !notCollect.activeSelf));

                GameObject collect = VrScene.Place(menu + "/Panel/Collection/Loading");
                Program.Execute("vrdwell Collection");
                s.Host.Frames(2);
                Assert.True(collect.transform.GetChild(0).gameObject.activeSelf);
                Assert.True(s.Host.Until(() => notCollect.activeSelf && !hasCollect.activeSelf));
                Assert.True(collect.transform.GetChild(2).gameObject.activeSelf);
                Program.Execute("vrdwell Collection off");
                Program.Execute("vrdwell Collection");
                Assert.True(s.Host.Until(() => hasCollect.activeSelf && !notCollect.activeSelf));

                Program.Execute("vrdwell XuanZhuan");
                Assert.True(s.Host.Until(() => VrScene.Place(VrScene.Head + "/Canvas/VRMoveAndRotation").activeSelf));

                Program.Execute("vrdwell ShanChu");
                Assert.True(s.Host.Until(() => !VrScene.Place(menu + "/VRMenu/Menu/MainMenu").activeSelf));
                Assert.False(VrUiEvent.instance.firstMenuOpen);
            }
        }

        // G8: in a loaded house, K on the living room's wall opens the wall menu ("更换墙纸"); K again lists the wall's material
        // categories (relation_to_cat) and their sub-categories; RIGHT lists the first sub-category's swatches (ab_list), RIGHT
        // again enters the swatches and K puts the highlighted one on the wall (get_ab_detail: the scene's used bundle, the
        // wall's material).
        [Fact]
        public void G8_WallpaperAndFloorMenus()
        {
            using (VrScene s = new VrScene())
            {
                s.EnterVr(new Vector3(0, 0, -2));
                GameObject wall = GameObject.Find("house_501/Rooms/Living/Wall");
                VrScene.LookAt(wall);
                s.Host.Frames(1);
                Assert.True(VrController.Me.RayDown);

                VrScene.Key(KeyCode.K);
                Assert.True(s.Host.Until(() => BuildingMaterialUiEvent.instance.BuildFirstMenuShow));
                Assert.Equal("更换墙纸", VrScene.Place("UIRoot/VRBuild/Main/First/Text").GetComponent<Text>().text);

                VrScene.Key(KeyCode.K);
                Transform cats = VrScene.Place("UIRoot/VRBuild/Main/Second").transform;
                Transform subs = VrScene.Place("UIRoot/VRBuild/Main/Three").transform;
                Assert.True(s.Host.Until(() => cats.childCount == 1));
                Assert.True(BuildingMaterialUiEvent.instance.EnterSecondMenu);
                Assert.True(cats.gameObject.activeSelf && subs.gameObject.activeSelf);
                Assert.Equal("Wall finishes", cats.GetChild(0).Find("Name").GetComponent<Text>().text);
                Assert.Equal(2, BuildThreeMenuController.instance.buildThreeMenuBtn.Count);
                Assert.Equal("Paint", subs.GetChild(0).Find("Name").GetComponent<Text>().text);

                VrScene.Key(KeyCode.RightArrow);
                Assert.True(s.Host.Until(() => VRABMenu.Instance.VRABList.Count > 0 && BuildingMaterialUiEvent.instance.EnterthreeMenu));
                Assert.Equal(0, BuildThreeMenuController.instance.BtnCurIndex);
                Transform swatches = VrScene.Place("UIRoot/VRBuild/Main/Four").transform;
                Assert.True(swatches.gameObject.activeSelf);
                Assert.Equal(VRABMenu.Instance.VRABList[0].info.P_AB_Name, swatches.Find("0").GetComponent<VRGoodsListItem>().childText.text);

                VrScene.Key(KeyCode.RightArrow);
                s.Host.Frames(1);
                Assert.True(BuildingMaterialUiEvent.instance.EnterbuildFourMenu);
                Assert.Equal(0, BuildFourMenuController.instance.ButtonCurIndex);
                Assert.Equal(1f, swatches.Find("0").GetComponent<CanvasGroup>().alpha);

                string chosen = VRABMenu.Instance.VRABList[0].info.P_AB_ID;
                Assert.Equal("White plaster", VRABMenu.Instance.VRABList[0].info.P_AB_Name);
                VrScene.Key(KeyCode.K);
                TbEmptyScene_Rep_Obj house = TbAssetsManager.Singleton.AskToTry_GetCurrent_EmptyScene_Rep_Obj();
                TbAssetBundle_Depend_Target target = TbAssetsManager.Singleton.AskToTry_GetDependTarget_For_SceneElement(wall);
                Assert.True(s.Host.Until(() => house.DicGet_EachTarget_to_AbDataObj_CurUsedBunds(target)?.P_ID == chosen));
                MeshRenderer look = wall.GetComponent<MeshRenderer>();
                Assert.True(s.Host.Until(() => look.sharedMaterial != null && look.sharedMaterial.name == "mat_white_plaster"));
            }
        }
}
}
