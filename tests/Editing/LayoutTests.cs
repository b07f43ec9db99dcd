using Oblavel;
using Oblavel.AssetBundleManager;
using UnityEngine;
using Xunit;

namespace Tests.Editing
{
    // E15-E17: intelligent placement on the layout markers, the one-key theme layout, designconvert's layouts.
    public class LayoutTests
    {
        static TbProduct_Rep_Obj Drop(Scene s, ScrollViewDrag drag, int cell, Vector3 floorPoint)
        {
            GameObject item = AddEntity.Me.transform.Find("Tree/TexturePanel_Goods/TextureBG/" + cell).gameObject;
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
                s.Hud();
                Scene.Loading();
                ScrollViewDrag drag = s.Catalogue("104:12", "108:12", "105:99");
                s.Model("104", "OnFloor", new Vector3(0.8f, 0.42f, 0.8f));
                s.Model("108", "OnFloor", new Vector3(1.4f, 0.75f, 0.8f));
                s.Model("105", "OnFloor", new Vector3(1.8f, 0.45f, 0.4f));
                ProductMarkerInfo spot = s.House.transform.Find("TbSceneMarkers/table").GetComponent<ProductMarkerInfo>();
                EditorTool.Me.IntelligencePatternBtn();
                Assert.Equal(AddEntityPattern.IntelligenceOpe, UtilParam.Me.opeAddEntity);

                TbProduct_Rep_Obj table = Drop(s, drag, 0, new Vector3(-1f, 0f, 1f));
                Scene.Near(new Vector3(0f, 0f, 0.8f), table.P_MainAssetObject.transform.position);
                Scene.Near(180f, table.P_MainAssetObject.transform.eulerAngles.y);
                Assert.Equal(104, spot.itemId);
                Assert.Same(table.P_MainAssetObject, Util.SpecialEntity);
                Vector3 look = (new Vector3(0f, 0f, 0.8f) - Util.MainCameraObj.transform.position).normalized;
                Scene.Near(look, Util.MainCameraObj.transform.forward);

                TbProduct_Rep_Obj dining = Drop(s, drag, 1, new Vector3(1f, 0f, -1f));
                Scene.Near(new Vector3(0f, 0f, 0.8f), dining.P_MainAssetObject.transform.position);
                Assert.True(table.P_MainAssetObject == null);
                Assert.Equal(108, spot.itemId);

                TbProduct_Rep_Obj tv = Drop(s, drag, 2, new Vector3(1f, 0f, -1f));
                Scene.Near(new Vector3(1f, 0f, -1f), tv.P_MainAssetObject.transform.position);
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
                s.Hud();
                Scene.Loading();
                s.MaterialPanel();
                s.Model("101", "OnFloor", new Vector3(2f, 0.8f, 0.9f));
                s.Model("104", "OnFloor", new Vector3(0.8f, 0.42f, 0.8f));
                TbProduct_Rep_Obj old = s.Product("105", "OnFloor", new Vector3(1f, 0f, -2f), 0f, new Vector3(1.8f, 0.45f, 0.4f));
                GameObject wall = s.House.transform.Find("Rooms/Living/Wall").gameObject;
                GameObject floor = s.House.transform.Find("Rooms/Living/Floor").gameObject;

                UtilGlobalEvent.Me.TriggerEvent((int)EventCode.ONE_KEY_LAYOUT_DESIGN_FINISH, "1");
                Assert.True(s.Until(() => TbAssetsManager.Singleton.AskToGet_ProductLists_InChannl(0).Count == 2
                    && TbAssetsManager.Singleton.AskToGet_ProductLists_InChannl(0).TrueForAll(p => p.P_MainAssetObject != null)));
                Assert.True(old.P_MainAssetObject == null);
                Assert.True(s.Until(() => floor.GetComponent<MeshRenderer>().sharedMaterial.name.Contains("mat_light_oak")));
                Assert.Contains("mat_cream_paint", wall.GetComponent<MeshRenderer>().sharedMaterial.name);
                TbProduct_Rep_Obj sofa = TbAssetsManager.Singleton.AskToGet_ProductLists_InChannl(0).Find(p => p.P_ID == "101");
                TbProduct_Rep_Obj table = TbAssetsManager.Singleton.AskToGet_ProductLists_InChannl(0).Find(p => p.P_ID == "104");
                Scene.Near(new Vector3(0f, 0f, 2.2f), sofa.P_MainAssetObject.transform.position);
                Scene.Near(180f, sofa.P_MainAssetObject.transform.eulerAngles.y);
                Scene.Near(new Vector3(0f, 0f, 0.8f), table.P_MainAssetObject.transform.position);
                Assert.Equal(101, s.House.transform.Find("TbSceneMarkers/sofa").GetComponent<ProductMarkerInfo>().itemId);
                Assert.Equal(104, s.House.transform.Find("TbSceneMarkers/table").GetComponent<ProductMarkerInfo>().itemId);
                Assert.Equal(-1, s.House.transform.Find("TbSceneMarkers/tv").GetComponent<ProductMarkerInfo>().itemId);
                Assert.Equal(AddEntityPattern.StardardOpe, UtilParam.Me.opeAddEntity);
            }
        }
    
        [Fact]
        public void E17_SaveKeepsTheRoomsLayoutAndLoadClearsTheProductsAndFindsTheDoors()
        {
            using (Scene s = new Scene())
            {
                s.Hud();
                Scene.Loading();
                UtilParam.Me.designWorkIdOrEmptySceneId = "501";
                TbProduct_Rep_Obj sofa = s.Product("102", "OnFloor", new Vector3(0f, 0f, 2.2f), 180f, new Vector3(2f, 0.8f, 0.9f), layoutType: 11);
                TbProduct_Rep_Obj table = s.Product("104", "OnFloor", new Vector3(1f, 0f, 0.8f), 0f, new Vector3(0.8f, 0.42f, 0.8f), layoutType: 12);
                Util.PlayerRoot.transform.position = new Vector3(0f, 0f, -1f);

                UIManagerController.Me.save();
                SimpleJSON.JSONArray saved = SimpleJSON.JSONNode.Parse(PlayerPrefs.GetString("客厅")).AsArray;
                Assert.Equal(70, saved.Count);
                Assert.Equal("102", saved[0].Value);
                Assert.Equal("11", saved[1].Value);
                Assert.Equal("3.2", saved[4].Value);
                Assert.Equal("104", saved[35].Value);
                Assert.Equal("1", saved[37].Value);
                Assert.Equal("[\"客厅\"]", PlayerPrefs.GetString("501").Replace(" ", ""));

                designconvert convert = Util.UIRootObject.GetComponent<designconvert>();
                Point_door[] doors = convert.find_doors_point();
                Assert.Single(doors);
                Scene.Near(new Vector3(3f, 1f, -2f), doors[0].point);

                int heard113 = 0;
                UtilGlobalEvent.Me.RegisterEvent(113, o => heard113++);
                UIManagerController.Me.loads();
                Assert.Equal(1, heard113);
                Assert.Empty(TbAssetsManager.Singleton.AskToGet_AllProductsLists());
                Assert.True(s.Until(() => sofa.P_MainAssetObject == null && table.P_MainAssetObject == null));
            }
        }
    }
}
