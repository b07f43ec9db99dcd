/*
 * Tests placing furniture by layout marker rather than by drop point, filling a room from a theme,
 * and saving and reloading a room layout. The Drop helper replays the catalogue drag of the add
 * tests and returns the new product record. The tests then check model positions, marker itemIds,
 * the products listed in channel 0 and the combination groups. Theme and reload work completes
 * over several frames, so each test waits with the Scene's Until before asserting.
 */
using Oblavel;
using Oblavel.AssetBundleManager;
using UnityEngine;
using Xunit;

namespace Tests.Editing
{
    // E15-E17: intelligent placement on the layout markers, the one-key theme layout, designconvert's layouts.
    public class LayoutTests
    {
        /// <summary>
        /// Replays press, begin, drag and end drag for one catalogue cell with the mouse over
        /// floorPoint, and returns the new record. It waits for the model and for isDownLoadProduct
        /// to clear before ending, so the end handling sees a loaded item. The mouse button is
        /// released last, so the next Drop starts with the button up.
        /// </summary>
        static TbProduct_Rep_Obj Drop(Scene s, ScrollViewDrag drag, GameObject item, Vector3 floorPoint)
        {
            item.GetComponent<DragInstanceButton>().OnPointerDown(Scene.Pointer(new Vector2(50f, 1000f)));
            Input.SetMouse(Scene.ScreenOf(floorPoint), true);
            drag.OnBeginDrag(Scene.Pointer(new Vector2(50f, 1000f)));
            drag.OnDrag(Scene.Pointer(Input.mousePosition));
            TbProduct_Rep_Obj rep = drag.rep_obj;
            Assert.True(s.Until(() => rep.P_MainAssetObject != null && !drag.isDownLoadProduct));
            drag.OnEndDrag(Scene.Pointer(Input.mousePosition));
            Input.SetMouse(Input.mousePosition, false);
            return rep;
        }

        [Fact]
        public void E15_IntelligentModePutsNewFurnitureOnAFreeMarkerOfItsTypeElseReplacesAVisibleOne()
        {
            using (Scene s = new Scene())
            {
                ScrollViewDrag drag = s.Catalogue();
                GameObject[] sofas = s.Category("Goods", "1", "11");
                ProductMarkerInfo spot = s.House.transform.Find("TbSceneMarkers/sofa").GetComponent<ProductMarkerInfo>();
                // Switches adding to intelligent mode, which UtilParam records as IntelligenceOpe.
                EditorTool.Me.IntelligencePatternBtn();
                Assert.Equal(AddEntityPattern.IntelligenceOpe, UtilParam.Me.opeAddEntity);

                // Although dropped at (-1, 0, 1), the first sofa goes to the sofa marker at (0, 0,
                // 2.2) turned to 180. It becomes the selection, and the camera turns to face the
                // marker point.
                TbProduct_Rep_Obj sofa = Drop(s, drag, sofas[0], new Vector3(-1f, 0f, 1f));
                Scene.Near(new Vector3(0f, 0f, 2.2f), sofa.P_MainAssetObject.transform.position);
                Scene.Near(180f, sofa.P_MainAssetObject.transform.eulerAngles.y);
                Assert.Equal(101, spot.itemId);
                Assert.Same(sofa.P_MainAssetObject, Util.SpecialEntity);
                Vector3 look = (new Vector3(0f, 0f, 2.2f) - Util.MainCameraObj.transform.position).normalized;
                Scene.Near(look, Util.MainCameraObj.transform.forward);

                // With the sofa marker taken, a second sofa replaces the first: the old model is
                // destroyed and the marker now holds 102.
                TbProduct_Rep_Obj longer = Drop(s, drag, sofas[1], new Vector3(1f, 0f, -1f));
                Scene.Near(new Vector3(0f, 0f, 2.2f), longer.P_MainAssetObject.transform.position);
                Assert.True(sofa.P_MainAssetObject == null);
                Assert.Equal(102, spot.itemId);

                // The table goes to its own marker at (0, 0, 0.8). Channel 0 holds two products
                // because the replaced sofa is gone.
                TbProduct_Rep_Obj table = Drop(s, drag, s.Category("Goods", "1", "12")[0], new Vector3(1f, 0f, -1f));
                Scene.Near(new Vector3(0f, 0f, 0.8f), table.P_MainAssetObject.transform.position);
                Assert.Equal(104, s.House.transform.Find("TbSceneMarkers/table").GetComponent<ProductMarkerInfo>().itemId);
                Assert.Equal(2, TbAssetsManager.Singleton.AskToGet_ProductLists_InChannl(0).Count);

                EditorTool.Me.StardardPatternBtn();
                Assert.Equal(AddEntityPattern.StardardOpe, UtilParam.Me.opeAddEntity);
            }
        }
    
        [Fact]
        public void E16_OneKeyThemeReskinsWallAndFloorAndFillsEachMarkerOnceWithTheThemesFurniture()
        {
            using (Scene s = new Scene())
            {
                // An existing TV in channel 0 is expected to be cleared by the theme.
                TbProduct_Rep_Obj old = s.Product("105", new Vector3(1f, 0f, -2f), 0f);
                // Applies theme 1 under key 501; Until waits for exactly two loaded products in
                // channel 0.
                s.NativeTheme("1", "501");
                Assert.True(s.Until(() => TbAssetsManager.Singleton.AskToGet_ProductLists_InChannl(0) != null
                    && TbAssetsManager.Singleton.AskToGet_ProductLists_InChannl(0).Count == 2
                    && TbAssetsManager.Singleton.AskToGet_ProductLists_InChannl(0).TrueForAll(p => p.P_MainAssetObject != null)));
                Assert.True(old.P_MainAssetObject == null);
                GameObject wall = s.House.transform.Find("Rooms/Living/Wall").gameObject;
                GameObject floor = s.House.transform.Find("Rooms/Living/Floor").gameObject;
                // The floor material is waited for on its own, and the wall's material is then
                // checked directly.
                Assert.True(s.Until(() => floor.GetComponent<MeshRenderer>().sharedMaterial.name.Contains("mat_light_oak")));
                Assert.Contains("mat_cream_paint", wall.GetComponent<MeshRenderer>().sharedMaterial.name);
                TbProduct_Rep_Obj sofa = TbAssetsManager.Singleton.AskToGet_ProductLists_InChannl(0).Find(p => p.P_ID == "101");
                TbProduct_Rep_Obj table = TbAssetsManager.Singleton.AskToGet_ProductLists_InChannl(0).Find(p => p.P_ID == "104");
                Scene.Near(new Vector3(0f, 0f, 2.2f), sofa.P_MainAssetObject.transform.position);
                Scene.Near(180f, sofa.P_MainAssetObject.transform.eulerAngles.y);
                Scene.Near(new Vector3(0f, 0f, 0.8f), table.P_MainAssetObject.transform.position);
                // Each theme product fills its marker once. The TV marker stays free at -1, and
                // the add mode is left standard.
                Assert.Equal(101, s.House.transform.Find("TbSceneMarkers/sofa").GetComponent<ProductMarkerInfo>().itemId);
                Assert.Equal(104, s.House.transform.Find("TbSceneMarkers/table").GetComponent<ProductMarkerInfo>().itemId);
                Assert.Equal(-1, s.House.transform.Find("TbSceneMarkers/tv").GetComponent<ProductMarkerInfo>().itemId);
                Assert.Equal(AddEntityPattern.StardardOpe, UtilParam.Me.opeAddEntity);
            }
        }
    
        [Fact]
        public void E16_AThemeWithARoomLayoutIsLaidOutByDesignconvertAndTheRoomCombined()
        {
            using (Scene s = new Scene())
            {
                // Theme 3 is laid out by designconvert; once the products are in, its runing count
                // must be back to 0.
                s.NativeTheme("3", "501");
                System.Func<string, TbProduct_Rep_Obj> product = id => TbAssetsManager.Singleton.AskToGet_AllProductsLists().Find(p => p.P_ID == id);
                CombineUtil combine = TSingleton<CombineUtil>.Me;
                Assert.True(s.Until(() => combine.all_combine_list.Count > 0 && product("101") != null && product("104") != null
                    && product("101").P_MainAssetObject != null && product("104").P_MainAssetObject != null));
                Assert.Equal(0, designconvert.Me.runing);
                Scene.Near(new Vector3(0f, 0f, 2.2f), product("101").P_MainAssetObject.transform.position);
                Scene.Near(180f, product("101").P_MainAssetObject.transform.eulerAngles.y);
                // The table ends at z 1.33 rather than at the table marker's 0.8, and it shares a
                // group with the sofa.
                Scene.Near(new Vector3(0f, 0f, 1.33f), product("104").P_MainAssetObject.transform.position);
                Assert.Same(combine.Object_to_Combine(product("101").P_MainAssetObject), combine.Object_to_Combine(product("104").P_MainAssetObject));
            }
        }

        [Fact]
        public void E17_SaveKeepsTheRoomsLayoutAndLoadClearsTheProductsAndFindsTheDoors()
        {
            using (Scene s = new Scene())
            {
                TbProduct_Rep_Obj sofa = s.Product("101", new Vector3(0f, 0f, 2.2f), 180f, layoutType: 11);
                TbProduct_Rep_Obj table = s.Product("104", new Vector3(1f, 0f, 0.8f), 0f, layoutType: 12);
                // The player root is moved to z -1 before saving; the saved positions are measured
                // from it.
                Util.PlayerRoot.transform.position = new Vector3(0f, 0f, -1f);

                UIManagerController.Me.save();
                // The living-room record is a flat JSON array of 70 strings, 35 per product, with
                // the sofa from index 0 and the table from index 35. Index 1 is layout type 11.
                // Index 4 holds 3.2, which is the sofa's z of 2.2 measured from the player root at
                // -1. Index 37 holds 1, the table's x.
                SimpleJSON.JSONArray saved = SimpleJSON.JSONNode.Parse(PlayerPrefs.GetString("客厅")).AsArray;
                Assert.Equal(70, saved.Count);
                Assert.Equal("101", saved[0].Value);
                Assert.Equal("11", saved[1].Value);
                Assert.Equal("3.2", saved[4].Value);
                Assert.Equal("104", saved[35].Value);
                Assert.Equal("1", saved[37].Value);
                // Key 501 lists the saved room keys.
                Assert.Equal("[\"客厅\"]", PlayerPrefs.GetString("501").Replace(" ", ""));

                designconvert convert = Util.UIRootObject.GetComponent<designconvert>();
                // find_doors_point returns three doors in this order, with the first at (3, 1,
                // -2).
                Point_door[] doors = convert.find_doors_point();
                Assert.Equal(new[] { "door-0", "door-default-0", "door-default-2" }, System.Array.ConvertAll(doors, d => d.obj.name));
                Scene.Near(new Vector3(3f, 1f, -2f), doors[0].point);

                int heard113 = 0;
                UtilGlobalEvent.Me.RegisterEvent(113, o => heard113++);
                // loads raises event 113 once and empties the product list straight away; the old
                // models are gone after waiting.
                UIManagerController.Me.loads();
                Assert.Equal(1, heard113);
                Assert.Empty(TbAssetsManager.Singleton.AskToGet_AllProductsLists());
                Assert.True(s.Until(() => sofa.P_MainAssetObject == null && table.P_MainAssetObject == null));

                // the record is laid out again: one of each product, in its place and turned as saved
                Assert.True(s.Until(() => TbAssetsManager.Singleton.AskToGet_AllProductsLists().Count == 2
                    && TbAssetsManager.Singleton.AskToGet_AllProductsLists().TrueForAll(p => p.P_MainAssetObject != null && p.P_MainAssetObject.transform.position != Vector3.zero)));
                // After 60 more frames the list still holds two products, one per saved record.
                // The sofa is back at (0, 0, 2.2), turned 180, with layout type 11.
                s.Frames(60);
                TbProduct_Rep_Obj sofaAgain = TbAssetsManager.Singleton.AskToGet_AllProductsLists().Find(p => p.P_ID == "101");
                Assert.Equal(2, TbAssetsManager.Singleton.AskToGet_AllProductsLists().Count);
                Scene.Near(new Vector3(0f, 0f, 2.2f), sofaAgain.P_MainAssetObject.transform.position);
                Scene.Near(180f, sofaAgain.P_MainAssetObject.transform.eulerAngles.y);
                Assert.Equal(11, sofaAgain.P_LayoutType);
            }
        }
    }
}
