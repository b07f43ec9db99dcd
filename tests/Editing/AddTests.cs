using Oblavel.AssetBundleManager;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests.Editing
{
    // E9-E11: adding furniture from the catalogue, copying and deleting it.
    public class AddTests
    {
        [Fact]
        public void E9_DraggingACatalogueItemLoadsItAndPlacesItOnTheFloorWhereDropped()
        {
            using (Scene s = new Scene())
            {
                s.Hud();
                Scene.Loading();
                ScrollViewDrag drag = s.Catalogue("104", "105");
                s.Model("104", "OnFloor", new Vector3(0.8f, 0.42f, 0.8f));
                GameObject cell = AddEntity.Me.transform.Find("Tree/TexturePanel_Goods/TextureBG/0").gameObject;
                int heard107 = 0;
                UtilGlobalEvent.Me.RegisterEvent(107, o => heard107++);

                cell.GetComponent<DragInstanceButton>().OnPointerDown(Scene.Pointer(new Vector2(50f, 1000f)));
                Assert.Same(cell, drag.CopyImg);
                Input.SetMouse(Scene.ScreenOf(new Vector3(-1f, 0f, 1f)), true);
                drag.OnBeginDrag(Scene.Pointer(new Vector2(50f, 1000f)));
                drag.OnDrag(Scene.Pointer(Input.mousePosition));
                Assert.NotNull(drag.rep_obj);
                Assert.Equal("104", drag.rep_obj.P_ID);
                Assert.True(s.Until(() => drag.rep_obj.P_MainAssetObject != null));
                GameObject table = drag.rep_obj.P_MainAssetObject;
                Scene.Near(new Vector3(-1f, 0f, 1f), table.transform.position);
                Scene.Near(180f, table.transform.eulerAngles.y);
                Assert.Equal(1, heard107);
                Assert.Equal(12, drag.rep_obj.P_LayoutType);

                Input.SetMouse(Scene.ScreenOf(new Vector3(0.5f, 0f, 0.5f)), true);
                drag.OnDrag(Scene.Pointer(Input.mousePosition));
                Scene.Near(new Vector3(0.5f, 0f, 0.5f), table.transform.position);
                drag.OnEndDrag(Scene.Pointer(Input.mousePosition));
                Scene.Near(new Vector3(0.5f, 0f, 0.5f), table.transform.position);
                Assert.Same(table, Util.SpecialEntity);
                Assert.Equal(9, drag.rep_obj.P_SpaceName);
                Assert.NotNull(table.GetComponent<FloorTrigger>());
                Assert.Same(drag.rep_obj, TbAssetsManager.Singleton.AskToTry_GetProductsRepObj(table));
            }
        }
    
        [Fact]
        public void E10_CopyButtonDragsACopyOfTheSelectionAndSelectsIt()
        {
            using (Scene s = new Scene())
            {
                Scene3D hud = s.Hud();
                hud.gameObject.AddComponent<Canvas>();
                TbProduct_Rep_Obj original = s.Product("101", "OnFloor", new Vector3(0f, 0f, 1f), 0f, new Vector3(2f, 0.8f, 0.9f));
                GameObject sofa = original.P_MainAssetObject;
                GameObject cushion = sofa.transform.Find("Cushion").gameObject;
                UtilToolFunction.ShowExtent(sofa, cushion);
                GameObject button = Scene.Child(hud.gameObject, "EditorTool/Copy");
                button.transform.parent.gameObject.AddComponent<RectTransform>();
                button.AddComponent<RectTransform>();
                button.AddComponent<UnityEngine.UI.Image>();
                DragCopyButton copy = button.AddComponent<DragCopyButton>();
                s.Frames(1);

                copy.OnPointerDown(Scene.Pointer(new Vector2(1800f, 500f)));
                Assert.True(s.Until(() => Util.SpecialEntity != sofa));
                GameObject twin = Util.SpecialEntity;
                Assert.Same(original, TbAssetsManager.Singleton.AskToTry_GetProductsRepObj(sofa));
                Assert.Equal("101", TbAssetsManager.Singleton.AskToTry_GetProductsRepObj(twin).P_ID);
                Assert.Equal(sofa.name, twin.name);
                Assert.Same(twin.transform.Find("Cushion").gameObject, Util.SpecialSubObj);
                Scene.Near(new Vector3(1f, 0f, 1f), twin.transform.position);
                Scene.Near(twin.transform.position, Util.TranController.transform.position);

                Input.SetMouse(Scene.ScreenOf(new Vector3(-1f, 0f, 0f)), true);
                copy.OnDrag(Scene.Pointer(Input.mousePosition));
                Scene.Near(new Vector3(-1f, 0f, 0.5f), twin.transform.position);
                copy.OnPointerUp(Scene.Pointer(Input.mousePosition));
                s.Frames(1);
                Assert.NotNull(twin);
                Assert.Null(GameObject.Find("copyInstance"));
                Assert.Equal(2, TbAssetsManager.Singleton.AskToGet_ProductLists_InChannl(0).Count);
                Scene.Near(new Vector3(0f, 0f, 1f), sofa.transform.position);
            }
        }
    
        [Fact]
        public void E11_RemoveDeletesTheSelectionWithWhatSitsOnItAndFreesItsMarker()
        {
            using (Scene s = new Scene())
            {
                s.Hud();
                TbProduct_Rep_Obj sofa = s.Product("102", "OnFloor", new Vector3(0f, 0f, 2.2f), 180f, new Vector3(2f, 0.8f, 0.9f), layoutType: 11);
                TbProduct_Rep_Obj pillow = s.Product("103", "OnDesk", new Vector3(0.3f, 0.8f, 2.2f), 0f, new Vector3(0.4f, 0.2f, 0.4f));
                TbProduct_Rep_Obj table = s.Product("104", "OnFloor", new Vector3(0f, 0f, 0.8f), 0f, new Vector3(0.8f, 0.42f, 0.8f), layoutType: 12);
                UtilToolFunction.AttachGameObject(pillow.P_MainAssetObject, sofa.P_MainAssetObject);
                IntelligenceLayout layout = s.House.transform.Find("TbSceneMarkers").GetComponent<IntelligenceLayout>();
                layout.LayoutExistSceneEntity();
                Oblavel.ProductMarkerInfo spot = s.House.transform.Find("TbSceneMarkers/sofa").GetComponent<Oblavel.ProductMarkerInfo>();
                Assert.Equal(102, spot.itemId);
                System.Collections.Generic.List<string> destroyed = new System.Collections.Generic.List<string>();
                GlobalCallBackFunction.preDestroyCB = rep => destroyed.Add(rep.P_ID);
                try
                {
                    UtilToolFunction.ShowExtent(sofa.P_MainAssetObject, sofa.P_MainAssetObject);
                    EditorTool.Me.RemoveBtn();
                    s.Frames(1);
                }
                finally
                {
                    GlobalCallBackFunction.preDestroyCB = null;
                }

                Assert.Equal(new[] { "102", "103" }, destroyed.ToArray());
                Assert.True(sofa.P_MainAssetObject == null);
                Assert.True(pillow.P_MainAssetObject == null);
                Assert.NotNull(table.P_MainAssetObject);
                Assert.Equal(new[] { table }, TbAssetsManager.Singleton.AskToGet_ProductLists_InChannl(0).ToArray());
                Assert.Equal(-1, spot.itemId);
                Assert.Null(Util.SpecialEntity);
                Assert.Equal(104, s.House.transform.Find("TbSceneMarkers/table").GetComponent<Oblavel.ProductMarkerInfo>().itemId);
            }
        }
    
        [Fact]
        public void Rules_MisplacedOrUntaggedCatalogueItemsAreRemovedWithATip()
        {
            using (Scene s = new Scene())
            {
                s.Hud();
                Scene.Loading();
                ScrollViewDrag drag = s.Catalogue("105", "107");
                s.Model("105", "OnWall", new Vector3(0.8f, 0.6f, 0.05f));
                System.Collections.Generic.List<string> tips = new System.Collections.Generic.List<string>();
                UtilGlobalEvent.Me.RegisterEvent(200, o => tips.Add((string)o));

                GameObject cell = AddEntity.Me.transform.Find("Tree/TexturePanel_Goods/TextureBG/0").gameObject;
                cell.GetComponent<DragInstanceButton>().OnPointerDown(Scene.Pointer(new Vector2(50f, 1000f)));
                Input.SetMouse(Scene.ScreenOf(new Vector3(0f, 1.4f, 2.95f)), true);
                drag.OnBeginDrag(Scene.Pointer(new Vector2(50f, 1000f)));
                drag.OnDrag(Scene.Pointer(Input.mousePosition));
                TbProduct_Rep_Obj painting = drag.rep_obj;
                Assert.True(s.Until(() => painting.P_MainAssetObject != null && !drag.isDownLoadProduct));
                Scene.Near(new Vector3(0f, 1.4f, 2.95f), painting.P_MainAssetObject.transform.position);
                Scene.Near(180f, painting.P_MainAssetObject.transform.eulerAngles.y);
                Input.SetMouse(Scene.ScreenOf(new Vector3(0.5f, 0f, 1f)), true);
                drag.OnDrag(Scene.Pointer(Input.mousePosition));
                drag.OnEndDrag(Scene.Pointer(Input.mousePosition));
                Assert.Contains("拖动模型[105] 必须要放在墙上面", tips);
                Assert.True(painting.P_MainAssetObject == null);

                GameObject wardrobeCell = AddEntity.Me.transform.Find("Tree/TexturePanel_Goods/TextureBG/1").gameObject;
                wardrobeCell.GetComponent<DragInstanceButton>().OnPointerDown(Scene.Pointer(new Vector2(150f, 1000f)));
                drag.OnBeginDrag(Scene.Pointer(new Vector2(150f, 1000f)));
                drag.OnDrag(Scene.Pointer(Input.mousePosition));
                TbProduct_Rep_Obj untagged = drag.rep_obj;
                Assert.True(s.Until(() => tips.Contains("[107] 模型标志出错，没有标志放在哪里")));
                Assert.Empty(TbAssetsManager.Singleton.AskToGet_AllProductsLists());
            }
        }
    }
}
