using Oblavel;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Editing
{
    // E12-E14: re-skinning walls, curtains and products.
    public class SkinTests
    {
        [Fact]
        public void E13_TappingAWallThenASwatchPutsTheMaterialOnTheWallAndTheSliderTilesIt()
        {
            using (Scene s = new Scene())
            {
                s.Hud();
                Scene.Loading();
                ShowColorMatButton[] swatches = s.MaterialPanel("1001", "1002");
                GameObject wall = s.House.transform.Find("Rooms/Living/Wall").gameObject;
                Scene.Tap(new Vector3(0.5f, 1.4f, 2.95f));
                Assert.Equal(Scene3D.OnState.Wall, Scene3D.Me.OnClickState);
                Assert.True(UIManagerController.Me.transform.Find("UICamera/WallBg").gameObject.activeSelf);
                GameObject cancel = Scene3D.Me.transform.Find("WallCancelSelectBtn").gameObject;
                Assert.True(cancel.activeSelf);
                Assert.Equal(20, wall.layer);

                swatches[1].OnPointerClick(Scene.Pointer(Vector2.zero));
                Assert.True(s.Until(() => wall.GetComponent<MeshRenderer>().sharedMaterial.name.Contains("mat_cream_paint")));
                Slider tiling = cancel.GetComponentInChildren<Slider>();
                tiling.value = 3f;
                Assert.Equal(new Vector2(3f, 3f), Oblavel.AssetBundleManager.TbAssetsManager.Singleton.AskToGet_Texture_TileOrOffset(wall.GetComponent<MeshRenderer>(), TbModTexOption.Tiling));

                cancel.GetComponent<Button>().onClick.Invoke();
                Assert.False(cancel.activeSelf);
                Assert.Equal(LayerMask.NameToLayer("Wall"), wall.layer);
            }
        }
    
        [Fact]
        public void E14_TappingTheCurtainThenASwatchReskinsTheCurtain()
        {
            using (Scene s = new Scene())
            {
                s.Hud();
                Scene.Loading();
                ShowColorMatButton[] swatches = s.MaterialPanel("3001");
                GameObject curtain = s.House.transform.Find("Rooms/Living/Curtain").gameObject;
                Util.PlayerRoot.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
                Scene.Tap(new Vector3(0.3f, 1.4f, -2.875f));
                Assert.Equal(Scene3D.OnState.Curtain, Scene3D.Me.OnClickState);
                GameObject cancel = Scene3D.Me.transform.Find("CurtainSelectBtn").gameObject;
                Assert.True(cancel.activeSelf);
                Assert.Equal(21, curtain.layer);

                swatches[0].OnPointerClick(Scene.Pointer(Vector2.zero));
                Assert.True(s.Until(() => curtain.GetComponent<MeshRenderer>().sharedMaterial.name.Contains("mat_grey_linen")));
                cancel.GetComponentInChildren<Slider>().value = 2f;
                Assert.Equal(new Vector2(2f, 2f), Oblavel.AssetBundleManager.TbAssetsManager.Singleton.AskToGet_Texture_TileOrOffset(curtain.GetComponent<MeshRenderer>(), TbModTexOption.Tiling));
                cancel.GetComponent<Button>().onClick.Invoke();
                Assert.False(cancel.activeSelf);
                Assert.Equal(LayerMask.NameToLayer("Curtain"), curtain.layer);
            }
        }
    
        [Fact]
        public void Rules_AfterAWallIsReskinnedTheWallControllerLeavesOtherBundleDataAlone()
        {
            using (Scene s = new Scene())
            {
                s.Hud();
                Scene.Loading();
                ShowColorMatButton[] swatches = s.MaterialPanel("1002", "3001");
                GameObject curtain = s.House.transform.Find("Rooms/Living/Curtain").gameObject;
                Scene.Tap(new Vector3(0.5f, 1.4f, 2.95f));
                swatches[0].OnPointerClick(Scene.Pointer(Vector2.zero));
                Assert.True(s.Until(() => s.House.transform.Find("Rooms/Living/Wall").GetComponent<MeshRenderer>().sharedMaterial.name.Contains("mat_cream_paint")));
                Scene3D.Me.transform.Find("WallCancelSelectBtn").GetComponent<Button>().onClick.Invoke();

                Util.PlayerRoot.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
                Scene.Tap(new Vector3(0.3f, 1.4f, -2.875f));
                swatches[1].OnPointerClick(Scene.Pointer(Vector2.zero));
                Assert.True(s.Until(() => curtain.GetComponent<MeshRenderer>().sharedMaterial.name.Contains("mat_grey_linen")));
            }
        }

        // The size/material panel (NGUI) with the widgets its fields name and swatch cells ItemType_i / Texture_i.
        static SizeAndMaterialChoose SizePanel()
        {
            GameObject panel = new GameObject("SizeAndMaterialChoose");
            panel.SetActive(false);
            SizeAndMaterialChoose choose = panel.AddComponent<SizeAndMaterialChoose>();
            choose.ItemName = Scene.Child(panel, "Name").AddComponent<UILabel>();
            choose.ItemPrice = Scene.Child(panel, "Price").AddComponent<UILabel>();
            choose.ItemSizes = Scene.Child(panel, "Sizes").AddComponent<UIPopupList>();
            choose.ItemMaterialType_1 = Scene.Child(panel, "Type_0").AddComponent<UIButton>();
            Scene.Child(panel, "Type_0/Label").AddComponent<UILabel>();
            choose.ItemMaterialType_2 = Scene.Child(panel, "Type_1").AddComponent<UIButton>();
            Scene.Child(panel, "Type_1/Label").AddComponent<UILabel>();
            choose.ItemBackGround = Scene.Child(panel, "Bg").AddComponent<UISprite>();
            choose.ItemHeightBackGround = Scene.Child(panel, "HeightBg").AddComponent<UISprite>();
            choose.MaterialName = Scene.Child(panel, "MaterialName").AddComponent<UILabel>();
            choose.MaterialTypeTable = Scene.Child(panel, "Types").AddComponent<UITable>();
            choose.MaterialListTable = Scene.Child(panel, "Swatches").AddComponent<UITable>();
            for (int i = 0; i < 3; i++)
            {
                Scene.Child(panel, "Types/ItemType_" + i + "/Label").AddComponent<UILabel>();
                Scene.Child(panel, "Swatches/Texture_" + i).AddComponent<UITexture>();
            }
            choose.LoadingSprite = Scene.Child(panel, "Loading").AddComponent<UISprite>();
            choose.LoadingSprite2 = Scene.Child(panel, "Loading2").AddComponent<UISprite>();
            choose.LoadingSprite2.gameObject.AddComponent<LoadingCircle>();
            panel.SetActive(true);
            return choose;
        }

        [Fact]
        public void E12_SizeAndMaterialPanelListsTheProductsSizesAndSwatchesAndASwatchReskinsItsPart()
        {
            using (Scene s = new Scene())
            {
                Scene3D hud = s.Hud();
                hud.gameObject.AddComponent<Canvas>();
                hud.gameObject.AddComponent<GraphicRaycaster>();
                SizeAndMaterialChoose choose = SizePanel();
                s.Frames(1);
                s.Model("101", "OnFloor", new Vector3(2f, 0.8f, 0.9f), BaseTag.typeNameTag.长沙发, "Seat_1", "Frame_2");
                TbProduct_Rep_Obj sofa = s.Product("101", "OnFloor", new Vector3(0f, 0f, 1.5f), 180f, new Vector3(2f, 0.8f, 0.9f));
                UtilToolFunction.ShowExtent(sofa.P_MainAssetObject, sofa.P_MainAssetObject);

                EditorTool.Me.SizeBtnClick();
                Assert.True(s.Until(() => choose.IsShow && choose.ItemSizes.items.Count > 0 && choose.ItemName.text != ""));
                Assert.Equal("Oak sofa, two seats", choose.ItemName.text);
                Assert.Equal(new[] { "2000x900x850", "2600x900x850" }, choose.ItemSizes.items.ToArray());
                Assert.Equal("2000x900x850", sofa.P_MainAssetObject.GetComponent<BaseTag>().size);
                Assert.Equal("Cushion", choose.ItemMaterialType_1.GetComponentInChildren<UILabel>().text);
                Assert.Equal("fabric", choose.MaterialTypeTable.transform.Find("ItemType_0").GetComponentInChildren<UILabel>().text);
                Assert.True(choose.MaterialListTable.transform.Find("Texture_1").gameObject.activeSelf);

                choose.ItemSizes.value = "2600x900x850";
                Assert.Equal("2600x900x850", sofa.P_MainAssetObject.GetComponent<BaseTag>().size);
                GameObject velvet = choose.MaterialListTable.transform.Find("Texture_1").gameObject;
                Scene.AfterStartUp();
                velvet.SendMessage("OnClick", null);
                Assert.Equal("材质选择：Velvet", choose.MaterialName.text);
                BaseTag tag = sofa.P_MainAssetObject.GetComponent<BaseTag>();
                Assert.True(s.Until(() => tag.materialID == 2));
                Assert.NotNull(sofa.P_MainAssetObject.transform.Find("Seat_1").GetComponent<MeshRenderer>().sharedMaterial.GetTexture("_MainTex"));
                Assert.True(s.Until(() => sofa.P_ID == "102"));
                Assert.Equal("102", tag.ID);
                Assert.Equal("3899.00", choose.ItemPrice.text);
                Assert.Equal("Oak sofa, three seats", choose.ItemName.text);

                choose.hide();
                Assert.False(choose.IsShow);
            }
        }
    }
}
