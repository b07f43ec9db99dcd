/*
 * Drives the furniture-adding flows through a test Scene. Catalogue cells are pressed, and the
 * ScrollViewDrag is then walked through begin, drag and end drag with a faked mouse. A selected
 * item is copied through DragCopyButton, and a selection is removed with the editor's Remove
 * button. Each test checks the outcome in the asset manager's product lists, the global selection
 * held in Util, the layout markers and the events raised on UtilGlobalEvent.
 */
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
                // Catalogue returns the drag controller that takes the drags of the category cells
                // below; the same instance receives begin, drag and end.
                ScrollViewDrag drag = s.Catalogue();
                GameObject cell = s.Category("Goods", "1", "12")[0];
                int heard107 = 0;
                // Counts raises of event 107, because the table's first placement must raise it
                // exactly once.
                UtilGlobalEvent.Me.RegisterEvent(107, o => heard107++);

                // Pressing the cell only marks it as the drag's source in CopyImg.
                cell.GetComponent<DragInstanceButton>().OnPointerDown(Scene.Pointer(new Vector2(50f, 1000f)));
                Assert.Same(cell, drag.CopyImg);
                // The pointer events below are built from Input.mousePosition, so this sets the
                // drop point (-1, 0, 1) in screen terms.
                Input.SetMouse(Scene.ScreenOf(new Vector3(-1f, 0f, 1f)), true);
                drag.OnBeginDrag(Scene.Pointer(new Vector2(50f, 1000f)));
                drag.OnDrag(Scene.Pointer(Input.mousePosition));
                // The first OnDrag creates the product record for the cell, with id 104.
                Assert.NotNull(drag.rep_obj);
                Assert.Equal("104", drag.rep_obj.P_ID);
                // The model is not there straight after OnDrag, so Until must see
                // P_MainAssetObject set before the model is checked.
                Assert.True(s.Until(() => drag.rep_obj.P_MainAssetObject != null));
                GameObject table = drag.rep_obj.P_MainAssetObject;
                Scene.Near(new Vector3(-1f, 0f, 1f), table.transform.position);
                // The table lands turned to yaw 180 and carries layout type 12, the same number as
                // the category's third argument.
                Scene.Near(180f, table.transform.eulerAngles.y);
                Assert.Equal(1, heard107);
                Assert.Equal(12, drag.rep_obj.P_LayoutType);

                // A second drag to (0.5, 0, 0.5) moves the same object. Ending the drag keeps it
                // there, makes it the selection, gives it space 9, puts a FloorTrigger on its body
                // and lets the asset manager map the object back to its record.
                Input.SetMouse(Scene.ScreenOf(new Vector3(0.5f, 0f, 0.5f)), true);
                drag.OnDrag(Scene.Pointer(Input.mousePosition));
                Scene.Near(new Vector3(0.5f, 0f, 0.5f), table.transform.position);
                drag.OnEndDrag(Scene.Pointer(Input.mousePosition));
                Scene.Near(new Vector3(0.5f, 0f, 0.5f), table.transform.position);
                Assert.Same(table, Util.SpecialEntity);
                Assert.Equal(9, drag.rep_obj.P_SpaceName);
                Assert.NotNull(table.transform.Find("body").GetComponent<FloorTrigger>());
                Assert.Same(drag.rep_obj, TbAssetsManager.Singleton.AskToTry_GetProductsRepObj(table));
            }
        }
    
        [Fact]
        public void E10_CopyButtonDragsACopyOfTheSelectionAndSelectsIt()
        {
            using (Scene s = new Scene())
            {
                // The sofa (103) at (0, 0, 1) is selected by tapping a point 0.4 above its
                // footprint.
                TbProduct_Rep_Obj original = s.Product("103", new Vector3(0f, 0f, 1f), 0f);
                GameObject sofa = original.P_MainAssetObject;
                Scene.Tap(new Vector3(0f, 0.4f, 1f));
                Assert.Same(sofa, Util.SpecialEntity);
                DragCopyButton copy = Scene.Child("UIRoot/UICamera/Scene3D/EditorTool/Copy").GetComponent<DragCopyButton>();

                // Pressing Copy makes a twin and moves the selection to it; Until waits until the
                // selection is no longer the sofa.
                copy.OnPointerDown(Scene.Pointer(new Vector2(1800f, 500f)));
                Assert.True(s.Until(() => Util.SpecialEntity != sofa));
                GameObject twin = Util.SpecialEntity;
                // The original record still maps to the sofa. The twin gets its own record with
                // the same id and the same object name, and the sub-selection is the twin's body.
                Assert.Same(original, TbAssetsManager.Singleton.AskToTry_GetProductsRepObj(sofa));
                Assert.Equal("103", TbAssetsManager.Singleton.AskToTry_GetProductsRepObj(twin).P_ID);
                Assert.Equal(sofa.name, twin.name);
                Assert.Same(twin.transform.Find("body").gameObject, Util.SpecialSubObj);
                // The twin first appears at x 0.9, beside the original, and the transform
                // controller follows it.
                Scene.Near(new Vector3(0.9f, 0f, 1f), twin.transform.position);
                Scene.Near(twin.transform.position, Util.TranController.transform.position);

                // Dragging the Copy button to the screen point of (-1, 0, 0) puts the twin at (-1,
                // 0, 0.45), not exactly on the pointer's floor point.
                Input.SetMouse(Scene.ScreenOf(new Vector3(-1f, 0f, 0f)), true);
                copy.OnDrag(Scene.Pointer(Input.mousePosition));
                Scene.Near(new Vector3(-1f, 0f, 0.45f), twin.transform.position);
                // After release and one frame the twin remains and no object named copyInstance is
                // left. Channel 0 holds two products and the original has not moved.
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
                // The sofa has layout type 11 and the table type 12. The pillow is attached on top
                // of the sofa, so removing the sofa must take the pillow too.
                TbProduct_Rep_Obj sofa = s.Product("101", new Vector3(0f, 0f, 2.2f), 180f, layoutType: 11);
                TbProduct_Rep_Obj pillow = s.Product("112", new Vector3(0.3f, 0.85f, 2.2f), 0f);
                TbProduct_Rep_Obj table = s.Product("104", new Vector3(0f, 0f, 0.8f), 0f, layoutType: 12);
                UtilToolFunction.AttachGameObject(pillow.P_MainAssetObject, sofa.P_MainAssetObject);
                IntelligenceLayout layout = s.House.transform.Find("TbSceneMarkers").GetComponent<IntelligenceLayout>();
                // LayoutExistSceneEntity binds the placed items to the scene markers, so the sofa
                // marker holds item 101 before the removal.
                layout.LayoutExistSceneEntity();
                Oblavel.ProductMarkerInfo spot = s.House.transform.Find("TbSceneMarkers/sofa").GetComponent<Oblavel.ProductMarkerInfo>();
                Assert.Equal(101, spot.itemId);
                System.Collections.Generic.List<string> destroyed = new System.Collections.Generic.List<string>();
                // preDestroyCB records each product id as it is destroyed. It is a static hook, so
                // the finally block clears it even when a step fails, keeping it out of later
                // tests.
                GlobalCallBackFunction.preDestroyCB = rep => destroyed.Add(rep.P_ID);
                try
                {
                    Scene.Tap(new Vector3(0f, 0.4f, 2.2f));
                    // Remove is clicked only once its button has become active after the tap
                    // selects the sofa.
                    Assert.True(s.Until(() => Scene3D.Me.transform.Find("EditorTool/Remove").gameObject.activeSelf));
                    Program.Execute("click UIRoot/UICamera/Scene3D/EditorTool/Remove");
                    s.Frames(1);
                }
                finally
                {
                    GlobalCallBackFunction.preDestroyCB = null;
                }

                // The sofa is destroyed first, then the pillow sitting on it. The table, which is
                // not attached, stays as the only product in channel 0.
                Assert.Equal(new[] { "101", "112" }, destroyed.ToArray());
                Assert.True(sofa.P_MainAssetObject == null);
                Assert.True(pillow.P_MainAssetObject == null);
                Assert.NotNull(table.P_MainAssetObject);
                Assert.Equal(new[] { table }, TbAssetsManager.Singleton.AskToGet_ProductLists_InChannl(0).ToArray());
                // The sofa marker is freed to -1 and the selection is cleared, while the table
                // marker keeps 104.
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
                // Uses the same drag sequence as E9, but with a wall item from category 3/34,
                // starting over the wall point (0, 1.4, 2.95).
                ScrollViewDrag drag = s.Catalogue();
                GameObject cell = s.Category("Goods", "3", "34")[0];
                System.Collections.Generic.List<string> tips = new System.Collections.Generic.List<string>();
                // Event 200 carries tip text as a string, and every tip is collected so the two
                // refusals below can be checked.
                UtilGlobalEvent.Me.RegisterEvent(200, o => tips.Add((string)o));

                cell.GetComponent<DragInstanceButton>().OnPointerDown(Scene.Pointer(new Vector2(50f, 1000f)));
                Input.SetMouse(Scene.ScreenOf(new Vector3(0f, 1.4f, 2.95f)), true);
                drag.OnBeginDrag(Scene.Pointer(new Vector2(50f, 1000f)));
                drag.OnDrag(Scene.Pointer(Input.mousePosition));
                TbProduct_Rep_Obj painting = drag.rep_obj;
                // Also waits for isDownLoadProduct to clear, so the drag is not ended while the
                // item is still downloading.
                Assert.True(s.Until(() => painting.P_MainAssetObject != null && !drag.isDownLoadProduct));
                // Over the wall, the item sits on the wall face at z 2.95, turned to yaw 180.
                Scene.Near(new Vector3(0f, 1.4f, 2.95f), painting.P_MainAssetObject.transform.position);
                Scene.Near(180f, painting.P_MainAssetObject.transform.eulerAngles.y);
                // Ending the drag over the floor point (0.5, 0, 1) raises the tip naming item 111
                // and destroys the model.
                Input.SetMouse(Scene.ScreenOf(new Vector3(0.5f, 0f, 1f)), true);
                drag.OnDrag(Scene.Pointer(Input.mousePosition));
                drag.OnEndDrag(Scene.Pointer(Input.mousePosition));
                Assert.Contains("拖动模型[111] 必须要放在墙上面", tips);
                Assert.True(painting.P_MainAssetObject == null);

                // The second cell of category 3/33 is item 113, whose model has no placement tag.
                // Its tip is awaited, and the product list ends empty, so neither item is kept.
                GameObject wardrobeCell = s.Category("Goods", "3", "33")[1];
                wardrobeCell.GetComponent<DragInstanceButton>().OnPointerDown(Scene.Pointer(new Vector2(150f, 1000f)));
                drag.OnBeginDrag(Scene.Pointer(new Vector2(150f, 1000f)));
                drag.OnDrag(Scene.Pointer(Input.mousePosition));
                TbProduct_Rep_Obj untagged = drag.rep_obj;
                Assert.True(s.Until(() => tips.Contains("[113] 模型标志出错，没有标志放在哪里")));
                Assert.Empty(TbAssetsManager.Singleton.AskToGet_AllProductsLists());
            }
        }
    }
}
