/*
 * Each test starts a Scene with house 501 loaded, places products through the asset manager and
 * taps world points through EasyTouch. It then checks the selection globals Util.SpecialEntity and
 * Util.SpecialSubObj, the model's layer, the components added to the picked part, and the HUD's
 * EditorTool buttons. The size box and hanging-lamp line are driven directly through
 * UtilToolFunction, without a tap. Every test disposes its Scene through using, which restores the
 * console and disposes the host.
 */
using Oblavel;
using UnityEngine;
using Xunit;

namespace Tests.Editing
{
    // E1, E2: selecting furniture by tapping, its size box and the hanging-lamp line.
    public class SelectTests
    {
        [Fact]
        public void E1_TapSelectsFurnitureAndTapOnCeilingDeselects()
        {
            using (Scene s = new Scene())
            {
                s.Hud();
                // The scene kind is set before any tap, and this test then expects Remove and
                // combine to show once something is selected.
                UtilParam.Me.currentScene = SceneOpe.diy_project;
                TbProduct_Rep_Obj sofa = s.Product("101", new Vector3(0f, 0f, 1f), 0f);
                GameObject model = sofa.P_MainAssetObject;

                // The sofa stands at (0, 0, 1), so a tap 0.4 up hits its Cushion child. The picked
                // object is that child, while SpecialEntity is the model root.
                Gesture tap = Scene.Tap(new Vector3(0f, 0.4f, 1f));
                Assert.Same(model.transform.Find("Cushion").gameObject, tap.pickedObject);
                Assert.Same(model, Util.SpecialEntity);
                Assert.Same(tap.pickedObject, Util.SpecialSubObj);
                // Selection moves the model onto the SelectedEntity layer, and deselecting puts it
                // back on Entity.
                Assert.Equal(LayerMask.NameToLayer("SelectedEntity"), model.layer);
                Assert.NotNull(tap.pickedObject.GetComponent<EntityTouchMe>());
                Assert.NotNull(tap.pickedObject.GetComponent<Draw3DLine>());
                Transform hud = Scene3D.Me.transform;
                // The toolbar buttons change over later frames, so they are polled with Until
                // rather than read right after the tap.
                Assert.True(s.Until(() => hud.Find("EditorTool/Remove").gameObject.activeSelf));
                Assert.True(hud.Find("EditorTool/combine").gameObject.activeSelf);
                Assert.True(s.Until(() => hud.Find("EditorTool/Comment/Text").GetComponent<UnityEngine.UI.Text>().text.StartsWith("评论")));

                // A tap at ceiling height, away from the sofa, clears SpecialEntity and removes
                // EntityTouchMe from the part picked earlier.
                Scene.Tap(new Vector3(0f, 2.8f, 0.5f));
                Assert.Null(Util.SpecialEntity);
                Assert.Equal(LayerMask.NameToLayer("Entity"), model.layer);
                Assert.Null(tap.pickedObject.GetComponent<EntityTouchMe>());
                Assert.False(hud.Find("EditorTool/Remove").gameObject.activeSelf);
            }
        }
    
        [Fact]
        public void E2_SelectionShowsSizeBoxInMillimetresAndLampLineToFloor()
        {
            using (Scene s = new Scene())
            {
                TbProduct_Rep_Obj lamp = s.Product("110", new Vector3(1f, 2.8f, 0.5f), 0f);
                GameObject model = lamp.P_MainAssetObject;
                // ShowExtent is given the model and its body child, which builds the "vex" box and
                // the "vertical-line" objects.
                UtilToolFunction.ShowExtent(model, model.transform.Find("body").gameObject);
                s.Frames(2);

                // The lamp is at (1, 2.8, 0.5) and the box corners are at (1.3, 2.8, 0.8) and
                // (0.7, 2.3, 0.2). That gives 0.6 × 0.5 × 0.6 m, which the labels show as 600mm,
                // 500mm and 600mm, with the box centre at y 2.55.
                GameObject box = GameObject.Find("vex");
                Scene.Near(new Vector3(1f, 2.55f, 0.5f), box.transform.position);
                Scene.Near(new Vector3(1.3f, 2.8f, 0.8f), box.transform.Find("vex0").position);
                Scene.Near(new Vector3(0.7f, 2.3f, 0.2f), box.transform.Find("vex7").position);
                Assert.Equal("600mm", box.transform.Find("text0").GetComponent<TextMesh>().text);
                Assert.Equal("500mm", box.transform.Find("text1").GetComponent<TextMesh>().text);
                Assert.Equal("600mm", box.transform.Find("text2").GetComponent<TextMesh>().text);
                // There are twelve LineRenderers, one per edge of the box.
                Assert.Equal(12, box.GetComponentsInChildren<LineRenderer>().Length);
                GameObject line = GameObject.Find("vertical-line");
                // The line runs from the lamp's position straight down to the floor at y 0.
                Scene.Near(new Vector3(1f, 2.8f, 0.5f), line.transform.Find("vex0").position);
                Scene.Near(new Vector3(1f, 0f, 0.5f), line.transform.Find("vex1").position);

                // After a 0.5 shift on x and one frame, the box centre moves from x 1 to x 1.5 and
                // the line's top follows.
                model.transform.position += new Vector3(0.5f, 0f, 0f);
                s.Frames(1);
                Scene.Near(new Vector3(1.5f, 2.55f, 0.5f), box.transform.position);
                Scene.Near(new Vector3(1.5f, 2.8f, 0.5f), line.transform.Find("vex0").position);

                UtilToolFunction.CloseExtent();
                Assert.Null(GameObject.Find("vex"));
                Assert.Null(GameObject.Find("vertical-line"));
            }
        }
    
        [Fact]
        public void Rules_TapOnAnotherItemFirstDropsTheSelectionAndBrandProjectsHideRemove()
        {
            // The house is not loaded by the constructor, so it can be loaded here with isHall
            // true.
            using (Scene s = new Scene(false))
            {
                s.Load("501", Start3DSceneOption.Start_EmptyScene, true);
                GameObject sofa = s.Product("101", new Vector3(-1f, 0f, 1f), 0f).P_MainAssetObject;
                GameObject table = s.Product("104", new Vector3(1f, 0f, 1f), 0f).P_MainAssetObject;
                Transform hud = Scene3D.Me.transform;

                // In this hall-mode load, selecting the sofa shows Detail while Remove stays
                // hidden.
                Scene.Tap(new Vector3(-1f, 0.4f, 1f));
                Assert.Same(sofa, Util.SpecialEntity);
                Assert.True(s.Until(() => hud.Find("EditorTool/Detail").gameObject.activeSelf));
                Assert.False(hud.Find("EditorTool/Remove").gameObject.activeSelf);
                // A first tap on the table only drops the sofa's selection. The second tap selects
                // the table, and a third tap on it keeps it selected rather than toggling it off.
                Scene.Tap(new Vector3(1f, 0.2f, 1f));
                Assert.Null(Util.SpecialEntity);
                Assert.Equal(LayerMask.NameToLayer("Entity"), sofa.layer);
                Scene.Tap(new Vector3(1f, 0.2f, 1f));
                Assert.Same(table, Util.SpecialEntity);
                Scene.Tap(new Vector3(1f, 0.2f, 1f));
                Assert.Same(table, Util.SpecialEntity);
            }
        }
    }
}
