/*
 * Tests moving and turning the selection. It covers the transform gizmo's Move handle, the HUD
 * rotate dial and its slider, and screen-space rotation. It also covers the wall and room limits
 * applied by ExternForceLimitEditorProducts and EntityBounds, and the push-out triggers added
 * after placement. Tests place products in a Scene, attach one to another with AttachGameObject
 * and select with ShowExtent. They then drive the code with faked pointer events or mouse input
 * and compare positions with Scene.Near. Helper components added during an edit are checked both
 * while it runs and after it ends, when they must be gone.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Editing
{
    // E3-E8: moving and rotating the selection, keeping it inside walls and its room.
    public class MoveTests
    {
        [Fact]
        public void E3_GizmoMoveDragsItemAndAttachedOnFloor()
        {
            using (Scene s = new Scene())
            {
                // The vase is attached to the table, and the table is selected with its body as
                // sub-object; the gizmo command then shows the transform controller.
                GameObject table = s.Product("104", new Vector3(1f, 0f, 1f), 0f).P_MainAssetObject;
                GameObject body = table.transform.Find("body").gameObject;
                GameObject vase = s.Product("112", new Vector3(1f, 0.42f, 1f), 0f).P_MainAssetObject;
                UtilToolFunction.AttachGameObject(vase, table);
                UtilToolFunction.ShowExtent(table, body);
                Program.Execute("gizmo");
                s.Frames(1);

                // Pressing the Move handle starts the drag: for its duration the body gets a
                // FloorTrigger and its collider becomes a trigger.
                s.Mouse(Util.TranController.transform.Find("Move").position, true);
                Assert.NotNull(body.GetComponent<FloorTrigger>());
                Assert.True(body.GetComponent<BoxCollider>().isTrigger);
                // Dragging to the floor point (-1, 0, 0.5) carries the vase along at its 0.42
                // height offset.
                s.Mouse(new Vector3(-1f, 0f, 0.5f), true);
                Scene.Near(new Vector3(-1f, 0f, 0.5f), table.transform.position);
                Scene.Near(new Vector3(-1f, 0.42f, 0.5f), vase.transform.position);
                // On release both are lifted by 0.02 (table y 0.02, vase 0.44) and the controller
                // follows the table. The FloorTrigger goes, the collider is solid again and the
                // vase is on the Entity layer.
                s.Mouse(new Vector3(-1f, 0f, 0.5f), false);

                Scene.Near(new Vector3(-1f, 0.02f, 0.5f), table.transform.position);
                Scene.Near(new Vector3(-1f, 0.44f, 0.5f), vase.transform.position);
                Scene.Near(table.transform.position, Util.TranController.transform.position);
                Assert.Null(body.GetComponent<FloorTrigger>());
                Assert.False(body.GetComponent<BoxCollider>().isTrigger);
                Assert.Equal(LayerMask.NameToLayer("Entity"), vase.layer);
            }
        }
    
        // The HUD's rotate dial (shown) and its angle slider.
        static RotationUICircle Dial(out Slider slider)
        {
            GameObject dial = Scene.Child("UIRoot/UICamera/Scene3D/RotationUICircle");
            dial.SetActive(true);
            slider = dial.transform.Find("slider").GetComponent<Slider>();
            return dial.GetComponent<RotationUICircle>();
        }

        [Fact]
        public void E4_DialTurnsSelectionIn15DegreeStepsCarriesAttachedAndSyncsSlider()
        {
            using (Scene s = new Scene())
            {
                GameObject table = s.Product("104", new Vector3(1f, 0f, 1f), 0f).P_MainAssetObject;
                GameObject body = table.transform.Find("body").gameObject;
                GameObject vase = s.Product("112", new Vector3(1.3f, 0.42f, 1f), 0f).P_MainAssetObject;
                UtilToolFunction.AttachGameObject(vase, table);
                UtilToolFunction.ShowExtent(table, body);
                Slider slider;
                RotationUICircle dial = Dial(out slider);
                s.Frames(1);

                // Pressing the dial at (100, 0) sets the zero direction. After a frame the table's
                // body carries ExternForceLimitEditorProducts for as long as the turn lasts.
                dial.OnPointerDown(Scene.Pointer(new Vector2(100f, 0f)));
                s.Frames(1);
                Assert.NotNull(body.GetComponent<ExternForceLimitEditorProducts>());
                // Only whole 15-degree steps count, and a counterclockwise screen angle lowers the
                // yaw. (100, 3) is 1.7 degrees and (100, 20) is 11.3, both giving 0. (100, 30) is
                // 16.7, one step, giving yaw 345. (90, 60) is 33.7, two steps, giving yaw 330.
                dial.OnDrag(Scene.Pointer(new Vector2(100f, 3f)));
                Scene.Near(0f, table.transform.eulerAngles.y);
                dial.OnDrag(Scene.Pointer(new Vector2(100f, 20f)));
                Scene.Near(0f, table.transform.eulerAngles.y);
                dial.OnDrag(Scene.Pointer(new Vector2(100f, 30f)));
                Scene.Near(345f, table.transform.eulerAngles.y);
                dial.OnDrag(Scene.Pointer(new Vector2(90f, 60f)));
                Scene.Near(330f, table.transform.eulerAngles.y);
                // The vase, 0.3 along x from the table, swings with it: yaw 330 puts it at x 1 +
                // 0.3 cos 30 and z 1 + 0.3 sin 30.
                Scene.Near(new Vector3(1f + 0.3f * Mathf.Cos(30f * Mathf.Deg2Rad), 0.42f, 1f + 0.3f * Mathf.Sin(30f * Mathf.Deg2Rad)), vase.transform.position);
                // The slider counts steps: 330 / 15 = 22, and the label shows 330.
                Scene.Near(22f, slider.value);
                Assert.Equal("330", dial.transform.Find("rotation_angle").GetComponent<Text>().text);
                // Release removes the limit component and makes the collider solid again.
                dial.OnPointerUp(Scene.Pointer(new Vector2(90f, 60f)));
                Assert.Null(body.GetComponent<ExternForceLimitEditorProducts>());
                Assert.False(body.GetComponent<BoxCollider>().isTrigger);

                // Setting the slider to 2 turns the table to 30 degrees, and this path leaves a
                // FloorTrigger on the body.
                slider.value = 2f;
                Scene.Near(30f, table.transform.eulerAngles.y);
                Assert.NotNull(body.GetComponent<FloorTrigger>());
            }
        }
    
        [Fact]
        public void E5_FingerAngleAroundObjectOnScreenTurnsItAboutAxis()
        {
            using (Scene s = new Scene(false))
            {
                GameObject chair = GameObject.CreatePrimitive(PrimitiveType.Cube);
                chair.transform.position = new Vector3(0f, 1.6f, 2f);
                Vector2 centre = Scene.ScreenOf(chair.transform.position);
                // The controller works on any transform, so a bare cube is enough here.
                TbScreenSpaceRotateController rotate = new TbScreenSpaceRotateController();

                // The start point, 100 px right of the object's screen centre, sets angle zero
                // about Vector3.up.
                rotate.Tb_ScreenSpaceRotate_OnStart(chair.transform, Vector3.up, centre + new Vector2(100f, 0f), Scene.Camera);
                // The point 100 px above the centre is 90 degrees counterclockwise on screen and
                // gives yaw 90; (100, 100) from the centre is 45 degrees and gives yaw 45.
                rotate.Tb_ScreenSpaceRotate(centre + new Vector2(0f, 100f));
                Scene.Near(90f, chair.transform.eulerAngles.y);
                rotate.Tb_ScreenSpaceRotate(centre + new Vector2(100f, 100f));
                Scene.Near(45f, chair.transform.eulerAngles.y);
                // After OnExit, further input leaves the rotation at 45.
                rotate.Tb_ScreenSpaceRotate_OnExit();
                rotate.Tb_ScreenSpaceRotate(centre + new Vector2(0f, -100f));
                Scene.Near(45f, chair.transform.eulerAngles.y);
            }
        }

        [Fact]
        public void E6_MovesSlideAlongAndPushOffTouchedWallAndLeavingTheRoomIsUndone()
        {
            using (Scene s = new Scene())
            {
                GameObject sofa = s.Product("103", new Vector3(0f, 0f, 2f), 0f).P_MainAssetObject;
                GameObject cushion = s.Product("112", new Vector3(0.5f, 0.8f, 2f), 0f).P_MainAssetObject;
                UtilToolFunction.AttachGameObject(cushion, sofa);
                GameObject body = sofa.transform.Find("body").gameObject;
                // The limit component is added straight to the body instead of through a drag, and
                // one frame passes before the first move.
                ExternForceLimitEditorProducts limit = body.AddComponent<ExternForceLimitEditorProducts>();
                s.Frames(1);

                // Moving 0.7 toward the north wall puts the sofa at z 2.7. A frame later collDist
                // holds that wall's collider with the push direction (0, 0, -1).
                limit.AfterMoveResult(new Vector3(0f, 0f, 0.7f));
                Scene.Near(new Vector3(0f, 0f, 2.7f), sofa.transform.position);
                s.Frames(1);
                GameObject wall = s.House.transform.Find("Rooms/Living/Wall").gameObject;
                Assert.True(limit.collDist.ContainsKey(wall.GetComponent<Collider>()));
                Scene.Near(new Vector3(0f, 0f, -1f), limit.collDist[wall.GetComponent<Collider>()].Key);

                // The next move, (0.2, 0, 0.2), comes back as (0.2, 0, 0). The sofa is also pushed
                // 0.2 back off the wall, ending at (0.2, 0, 2.5). The attached cushion shifts by
                // the same total, to (0.7, 0.8, 2.5).
                Vector3 moved = limit.AfterMoveResult(new Vector3(0.2f, 0f, 0.2f));
                Scene.Near(new Vector3(0.2f, 0f, 0f), moved);
                Scene.Near(new Vector3(0.2f, 0f, 2.5f), sofa.transform.position);
                Scene.Near(new Vector3(0.7f, 0.8f, 2.5f), cushion.transform.position);
                s.Frames(1);
                // Once the sofa is clear of the wall, collDist is empty a frame later.
                Assert.Empty(limit.collDist);

                // A 6 m move takes the sofa out of the room to x 6.2. Destroying the component
                // then puts the sofa and cushion back where they were when it was added, and
                // leaves the collider solid.
                limit.AfterMoveResult(new Vector3(6f, 0f, 0f));
                Scene.Near(new Vector3(6.2f, 0f, 2.5f), sofa.transform.position);
                Object.DestroyImmediate(limit);
                Scene.Near(new Vector3(0f, 0f, 2f), sofa.transform.position);
                Scene.Near(new Vector3(0.5f, 0.8f, 2f), cushion.transform.position);
                Assert.False(body.GetComponent<BoxCollider>().isTrigger);
            }
        }
    
        [Fact]
        public void E7_PlacedItemsArePushedOutOfWallsStepByStepAndHelpersGoWhenFree()
        {
            using (Scene s = new Scene())
            {
                GameObject sofa = s.Product("103", new Vector3(2.6f, 0f, 0f), 180f).P_MainAssetObject;
                GameObject body = sofa.transform.Find("body").gameObject;
                GameObject painting = s.Product("111", new Vector3(0f, 1.5f, 2.97f), 180f).P_MainAssetObject;
                // AutoForceLimitExtent gives the floor item a FloorTrigger and the wall item a
                // WallTrigger, both set to destroy themselves.
                UtilToolFunction.AutoForceLimitExtent(sofa);
                UtilToolFunction.AutoForceLimitExtent(painting);
                Assert.True(body.GetComponent<FloorTrigger>().autoDestroy);
                Assert.True(painting.transform.Find("body").GetComponent<WallTrigger>().autoDestroy);
                // The sofa at x 2.6 is pushed back in steps, reaching 2.57 after three frames,
                // which is 0.01 per frame.
                s.Frames(3);
                Scene.Near(new Vector3(2.57f, 0f, 0f), sofa.transform.position);

                // The triggers remove themselves once the items are free. By then the sofa is at x
                // 1.9 and the painting at the wall face, z 2.95, both within 0.011. Both have
                // solid colliders and no Rigidbody left.
                Assert.True(s.Until(() => body.GetComponent<FloorTrigger>() == null && painting.transform.Find("body").GetComponent<WallTrigger>() == null));
                Scene.Near(1.9f, sofa.transform.position.x, 0.011f);
                Scene.Near(new Vector3(0f, 1.5f, 2.95f), painting.transform.position, 0.011f);
                Assert.False(body.GetComponent<BoxCollider>().isTrigger);
                Assert.Null(body.GetComponent<Rigidbody>());
                Assert.Null(painting.transform.Find("body").GetComponent<Rigidbody>());
            }
        }
    
        [Fact]
        public void E8_MoveIntoAnotherRoomOrOffTheWallIsUndoneThenSnapped()
        {
            using (Scene s = new Scene())
            {
                GameObject floor = s.House.transform.Find("Rooms/Living/Floor").gameObject;
                GameObject sofa = s.Product("103", new Vector3(2f, 0f, 0f), 0f).P_MainAssetObject;
                // EntityBounds moves the sofa by the change in ray hit point between
                // StartBoundsRay and each later hit.
                EntityBounds bounds = new EntityBounds(sofa.transform, sofa.transform);
                bounds.StartBoundsRay();
                // This casts seventeen rays from x 2 to 6 in steps of 0.25, with 6.05 as the limit
                // so 6 is still reached despite float error. The sofa follows the hit's x to (6,
                // 0, 0), and its z stays at 0 rather than the hit's 0.5.
                for (float x = 2f; x <= 6.05f; x += 0.25f)
                {
                    bounds.BoundsRayPlanePosByRayGameObject(floor, new Vector3(x, 0f, 0.5f), Vector3.up);
                }
                Scene.Near(new Vector3(6f, 0f, 0f), sofa.transform.position);
                // Stopping in the other room undoes the whole move back to (2, 0, 0), and the
                // check collider goes back with the sofa.
                bounds.StopBoundsRay();
                Scene.Near(new Vector3(2f, 0f, 0f), sofa.transform.position);
                Scene.Near(new Vector3(2f, 0f, 0f), bounds.CheckColliderGameObject.transform.position);

                // A short move within the room, with hits at (1, 0, 1) then (0.8, 0, 0.8), shifts
                // the sofa by (-0.2, 0, -0.2) to (1.8, 0, -0.2), and the move is kept.
                bounds.StartBoundsRay();
                bounds.BoundsRayPlanePosByRayGameObject(floor, new Vector3(1f, 0f, 1f), Vector3.up);
                bounds.BoundsRayPlanePosByRayGameObject(floor, new Vector3(0.8f, 0f, 0.8f), Vector3.up);
                bounds.StopBoundsRay();
                Scene.Near(new Vector3(1.8f, 0f, -0.2f), sofa.transform.position);
                bounds.DestroyBounds();

                GameObject wall = s.House.transform.Find("Rooms/Living/Wall").gameObject;
                GameObject painting = s.Product("111", new Vector3(0f, 1.5f, 2.92f), 180f).P_MainAssetObject;
                EntityBounds onWall = new EntityBounds(painting.transform, painting.transform);
                onWall.StartBoundsRay();
                // A hit away from the wall at z 1.9 pulls the painting off the wall. Stopping
                // snaps it back to the wall face at (0, 1.5, 2.95), facing yaw 180.
                onWall.BoundsRayPlanePosByRayGameObject(wall, new Vector3(0.5f, 1.5f, 1.9f), Vector3.back);
                Scene.Near(new Vector3(0.5f, 1.5f, 1.9f), painting.transform.position);
                onWall.StopBoundsRay();
                Scene.Near(new Vector3(0f, 1.5f, 2.95f), painting.transform.position);
                Scene.Near(180f, painting.transform.eulerAngles.y);
            }
        }
    
        [Fact]
        public void Rules_GizmoTurnsWallItemsAboutTheirNormalAndDialTurnsACombinedGroupAsOne()
        {
            using (Scene s = new Scene())
            {
                GameObject painting = s.Product("111", new Vector3(0f, 1.5f, 2.92f), 180f).P_MainAssetObject;
                UtilToolFunction.ShowExtent(painting, painting);
                // Collects the angle payloads of EntityRotationAngleChange; the last one must
                // match the painting's z angle.
                System.Collections.Generic.List<object> angles = new System.Collections.Generic.List<object>();
                UtilGlobalEvent.Me.RegisterEvent((int)UtilEventID.EntityRotationAngleChange, o => angles.Add(o));
                // The 3D rotate gizmo is added to the main root with the painting as its object.
                // After a frame its Forward handle exists under RotationController.
                Rotation3DCircle gizmo = Util.MainRootObj.AddComponent<Rotation3DCircle>();
                gizmo.SubObject = painting;
                s.Frames(1);
                Transform handle = Util.MainRootObj.transform.Find("RotationController/Forward");
                Vector2 centre = Scene.ScreenOf(painting.transform.position);
                // Mouse down on the Forward handle and a move to 200 px right of the painting's
                // screen centre set the start angle. z0 must be a multiple of 15; the added 0.001
                // keeps a value just under a multiple from reading as nearly 15.
                Input.SetMouse(Scene.ScreenOf(handle.position), true);
                s.Frames(1);
                Input.SetMouse(centre + new Vector2(200f, 0f), true);
                s.Frames(1);
                float z0 = painting.transform.eulerAngles.z;
                Assert.Equal(0f, (z0 + 0.001f) % 15f, 2);
                // (200, 20) is 5.7 degrees, less than one step, so z stays. (200, 80) is 21.8
                // degrees, one step, so z moves by -15 to z0 + 345 while the yaw stays 180: a wall
                // item turns about its normal.
                Input.SetMouse(centre + new Vector2(200f, 20f), true);
                s.Frames(1);
                Scene.Near(z0, painting.transform.eulerAngles.z);
                Input.SetMouse(centre + new Vector2(200f, 80f), true);
                s.Frames(1);
                Scene.Near(180f, painting.transform.eulerAngles.y);
                Scene.Near((z0 + 345f) % 360f, painting.transform.eulerAngles.z);
                Scene.Near((z0 + 345f) % 360f, (float)angles[angles.Count - 1]);
                Input.SetMouse(centre + new Vector2(200f, 80f), false);
                s.Frames(1);
                // The gizmo and the selection are cleared before the second part.
                Object.DestroyImmediate(gizmo);
                UtilToolFunction.CloseExtent();

                TbProduct_Rep_Obj sofa = s.Product("103", new Vector3(0f, 0f, 1.4f), 0f);
                TbProduct_Rep_Obj table = s.Product("104", new Vector3(0f, 0f, 0.4f), 0f);
                // The auto-combine of the current channel groups the sofa at z 1.4 with the table
                // at z 0.4; pivot is the group object's position.
                TSingleton<CombineUtil>.Me.AutoCombineProductsInCurrentChannel();
                CombineData group = TSingleton<CombineUtil>.Me.Object_to_Combine(sofa.P_MainAssetObject);
                Assert.Same(group, TSingleton<CombineUtil>.Me.Object_to_Combine(table.P_MainAssetObject));
                Vector3 pivot = group.combineObject.transform.position;
                // Selecting the sofa alone is enough, because the dial turns the whole group, and
                // CombineInForce sits on the group object while the turn lasts.
                UtilToolFunction.ShowExtent(sofa.P_MainAssetObject, sofa.P_MainAssetObject);
                Slider slider;
                RotationUICircle dial = Dial(out slider);
                s.Frames(1);
                dial.OnPointerDown(Scene.Pointer(new Vector2(100f, 0f)));
                s.Frames(1);
                Assert.NotNull(group.combineObject.GetComponent<CombineInForce>());
                // For one 15-degree step, the table is rotated by -15 about the group pivot, with
                // expected computed using Quaternion.Euler. Both pieces end at yaw 345, and
                // release removes CombineInForce.
                dial.OnDrag(Scene.Pointer(new Vector2(100f, 30f)));
                Vector3 expected = pivot + Quaternion.Euler(0f, -15f, 0f) * (new Vector3(0f, 0f, 0.4f) - pivot);
                Scene.Near(new Vector3(expected.x, 0f, expected.z), table.P_MainAssetObject.transform.position);
                Scene.Near(345f, sofa.P_MainAssetObject.transform.eulerAngles.y);
                Scene.Near(345f, table.P_MainAssetObject.transform.eulerAngles.y);
                dial.OnPointerUp(Scene.Pointer(new Vector2(100f, 30f)));
                Assert.Null(group.combineObject.GetComponent<CombineInForce>());
            }
        }
    }
}
