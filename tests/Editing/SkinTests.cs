/*
 * These tests re-skin walls, curtains and products as a user would. A test taps a surface, opens
 * an "AB" catalogue category through Scene.Category to get its swatch cells, and clicks one with
 * the pointer command. It waits for the new material name on the renderer, then sets the cancel
 * button's slider and reads the tiling back through TbAssetsManager. E12 instead opens the
 * size-and-material panel for a placed sofa. Picking its other size swaps in product 102 at the
 * same place, and picking a swatch changes the new product's material.
 */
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
                GameObject wall = s.House.transform.Find("Rooms/Living/Wall").gameObject;
                // The wall at z 2.95 is tapped with the player unturned; the curtain tests turn
                // the player root 180° to tap at negative z.
                Scene.Tap(new Vector3(0.5f, 1.4f, 2.95f));
                // The category is opened after the tap, and its cells come back in grid order, so
                // swatches[1] is the second swatch.
                GameObject[] swatches = s.Category("AB", "101", "1011");
                Assert.Equal(Scene3D.OnState.Wall, Scene3D.Me.OnClickState);
                Assert.True(UIManagerController.Me.transform.Find("UICamera/WallBg").gameObject.activeSelf);
                GameObject cancel = Scene3D.Me.transform.Find("WallCancelSelectBtn").gameObject;
                Assert.True(cancel.activeSelf);
                // While the wall is selected it sits on layer 20; cancelling returns it to the
                // named Wall layer.
                Assert.Equal(20, wall.layer);

                Program.Execute("pointer " + "UIRoot/UICamera/AddEntity/Tree/TexturePanel_AB/TextureBG/" + swatches[1].name + " click 0 0");
                // The material arrives over later frames, so its name is polled.
                Assert.True(s.Until(() => wall.GetComponent<MeshRenderer>().sharedMaterial.name.Contains("mat_cream_paint")));
                Slider tiling = cancel.GetComponentInChildren<Slider>();
                // A slider value of 3 gives tiling (3, 3), the same value on both axes.
                tiling.value = 3f;
                Assert.Equal(new Vector2(3f, 3f), Oblavel.AssetBundleManager.TbAssetsManager.Singleton.AskToGet_Texture_TileOrOffset(wall.GetComponent<MeshRenderer>(), TbModTexOption.Tiling));

                // The button's onClick is invoked directly. It hides the button and restores the
                // wall's layer.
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
                GameObject curtain = s.House.transform.Find("Rooms/Living/Curtain").gameObject;
                // The player root is turned so that the curtain, at negative z, is in front of the
                // camera.
                Util.PlayerRoot.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
                Scene.Tap(new Vector3(0.3f, 1.4f, -2.875f));
                GameObject[] swatches = s.Category("AB", "301", "3011");
                Assert.Equal(Scene3D.OnState.Curtain, Scene3D.Me.OnClickState);
                GameObject cancel = Scene3D.Me.transform.Find("CurtainSelectBtn").gameObject;
                Assert.True(cancel.activeSelf);
                // While selected, the curtain sits on layer 21, and cancelling returns it to the
                // Curtain layer.
                Assert.Equal(21, curtain.layer);

                Program.Execute("pointer " + "UIRoot/UICamera/AddEntity/Tree/TexturePanel_AB/TextureBG/" + swatches[0].name + " click 0 0");
                Assert.True(s.Until(() => curtain.GetComponent<MeshRenderer>().sharedMaterial.name.Contains("mat_grey_linen")));
                // A slider value of 2 gives tiling (2, 2).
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
                GameObject curtain = s.House.transform.Find("Rooms/Living/Curtain").gameObject;
                Scene.Tap(new Vector3(0.5f, 1.4f, 2.95f));
                GameObject[] swatches = s.Category("AB", "101", "1011");
                Program.Execute("pointer UIRoot/UICamera/AddEntity/Tree/TexturePanel_AB/TextureBG/" + swatches[1].name + " click 0 0");
                Assert.True(s.Until(() => s.House.transform.Find("Rooms/Living/Wall").GetComponent<MeshRenderer>().sharedMaterial.name.Contains("mat_cream_paint")));
                // The wall selection is cancelled before the player turns to the curtain. The
                // curtain's new material must still arrive after the wall was re-skinned.
                Scene3D.Me.transform.Find("WallCancelSelectBtn").GetComponent<Button>().onClick.Invoke();

                Util.PlayerRoot.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
                Scene.Tap(new Vector3(0.3f, 1.4f, -2.875f));
                swatches = s.Category("AB", "301", "3011");
                Program.Execute("pointer UIRoot/UICamera/AddEntity/Tree/TexturePanel_AB/TextureBG/" + swatches[0].name + " click 0 0");
                Assert.True(s.Until(() => curtain.GetComponent<MeshRenderer>().sharedMaterial.name.Contains("mat_grey_linen")));
            }
        }

        [Fact]
        public void E12_SizeAndMaterialPanelListsTheProductsSizesAndSwatchesAndASwatchReskinsItsPart()
        {
            using (Scene s = new Scene())
            {
                // The panel is fetched before any product is placed, and a frame passes before the
                // sofa is added.
                SizeAndMaterialChoose choose = Program.SizePanel();
                s.Frames(1);
                TbProduct_Rep_Obj sofa = s.Product("101", new Vector3(0f, 0f, 1.5f), 180f);
                // The size box is shown for the sofa before the toolbar's size button is pressed.
                UtilToolFunction.ShowExtent(sofa.P_MainAssetObject, sofa.P_MainAssetObject);

                EditorTool.Me.SizeBtnClick();
                // The panel is polled until it shows, its size list is filled and the name is set.
                Assert.True(s.Until(() => choose.IsShow && choose.ItemSizes.items.Count > 0 && choose.ItemName.text != ""));
                Assert.Equal("Oak sofa, two seats", choose.ItemName.text);
                // The sofa's own size comes first and matches its BaseTag size.
                Assert.Equal(new[] { "2000x900x850", "2600x900x850" }, choose.ItemSizes.items.ToArray());
                Assert.Equal("2000x900x850", sofa.P_MainAssetObject.GetComponent<BaseTag>().size);
                Assert.Equal("Cushion", choose.ItemMaterialType_1.GetComponentInChildren<UILabel>().text);
                Assert.Equal("fabric", choose.MaterialTypeTable.transform.Find("ItemType_0").GetComponentInChildren<UILabel>().text);
                Assert.True(choose.MaterialListTable.transform.Find("Texture_1").gameObject.activeSelf);

                // the other size is another product: the HUD's replace list swaps it in at the sofa's place and selects it
                choose.ItemSizes.value = "2600x900x850";
                // The old sofa's BaseTag size, the panel's name and the price change as soon as
                // the new value is set.
                Assert.Equal("2600x900x850", sofa.P_MainAssetObject.GetComponent<BaseTag>().size);
                Assert.Equal("Oak sofa, three seats", choose.ItemName.text);
                Assert.Equal("3899.00", choose.ItemPrice.text);
                TbProduct_Rep_Obj big = null;
                // The poll waits until the selected entity maps to product 102 and the old rep has
                // left channel 0's list. The new model must stand at the sofa's position.
                Assert.True(s.Until(() => Util.SpecialEntity != null && (big = Oblavel.AssetBundleManager.TbAssetsManager.Singleton.AskToTry_GetProductsRepObj(Util.SpecialEntity)) != null
                    && big.P_ID == "102" && !Oblavel.AssetBundleManager.TbAssetsManager.Singleton.AskToGet_ProductLists_InChannl(0).Contains(sofa)));
                Scene.Near(new Vector3(0f, 0f, 1.5f), big.P_MainAssetObject.transform.position);
                GameObject velvet = choose.MaterialListTable.transform.Find("Texture_1").gameObject;
                // The material click comes only after the window that Scene.AfterStartUp waits
                // out.
                Scene.AfterStartUp();
                // SendMessage calls OnClick on the swatch's components, standing in for a click.
                velvet.SendMessage("OnClick", null);
                Assert.Equal("材质选择：Velvet", choose.MaterialName.text);
                BaseTag tag = big.P_MainAssetObject.GetComponent<BaseTag>();
                // The tag's materialID is polled until it reaches 2. Seat_1 then has a main
                // texture, and the tag keeps ID 102.
                Assert.True(s.Until(() => tag.materialID == 2));
                Assert.NotNull(big.P_MainAssetObject.transform.Find("Seat_1").GetComponent<MeshRenderer>().sharedMaterial.GetTexture("_MainTex"));
                Assert.Equal("102", tag.ID);

                // hide clears IsShow.
                choose.hide();
                Assert.False(choose.IsShow);
            }
        }
    }
}
