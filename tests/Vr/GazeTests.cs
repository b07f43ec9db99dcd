// Area G (VR mode), Mojing headset: the gaze cursor and the VR 3D UI driven by it (dwell, start menu, entity bar, move,
// detail card, tip, walk, door labels).
using System.Collections.Generic;
using Oblavel;
using Oblavel.AssetBundleManager;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Vr
{
    public class GazeTests
    {
        // G9: the gaze held on a sofa fills the cross's progress over 2 s, then selects it (extent) and opens the start menu.
        [Fact]
        public void G9_GazeDwellOnFurnitureOpensItsMenu()
        {
            using (VrScene s = new VrScene())
            {
                s.EnterVr(new Vector3(2.5f, 0, 2f));
                GameObject sofa = VrScene.HouseProduct("101");
                // The dwell is 2 s, or 120 frames at 60 frames/s. After 60 frames the fill is
                // about half and nothing is selected yet.
                s.Gaze(sofa, 60);
                GameObject waiting = FollowCemeraCenterCross.Me.transform.Find("waiting").gameObject;
                Image progress = waiting.transform.Find("progress").GetComponent<Image>();
                Assert.True(waiting.activeSelf);
                Assert.InRange(progress.fillAmount, 0.4f, 0.6f);
                Assert.Null(Util.SpecialEntity);

                // 60 + 65 = 125 frames, which passes the 120-frame dwell, so the sofa is selected.
                s.Gaze(sofa, 65);
                Assert.Same(sofa, Util.SpecialEntity);
                Assert.Equal(LayerMask.NameToLayer("SelectedEntity"), sofa.layer);
                Assert.False(waiting.activeSelf);
                Assert.True(VrScene.Place("UIRoot/Vr3DUI/start_menu").activeSelf);
            }
        }

        // Rules of the gaze: a dwell broken off before 2 s selects nothing and empties the progress; on a VR UI button the cross
        // raises start, long (after 2 s), complete (when its focus animation ends) and end (gaze leaves) for that button.
        [Fact]
        public void G9_BrokenDwellSelectsNothingAndUiButtonsGetTheirEvents()
        {
            using (VrScene s = new VrScene())
            {
                s.EnterVr(new Vector3(2.5f, 0, 2f));
                GameObject button = VrScene.Place("UIRoot/Vr3DUI/gogo/start-stop-walk");
                s.Gaze(VrScene.HouseProduct("101"), 60);
                VrScene.Look(0, 180);
                // Looking away after 60 frames breaks the dwell. The 90 extra frames would outlast
                // the remaining time if the timer kept running.
                s.Host.Frames(90);
                Assert.Null(Util.SpecialEntity);
                GameObject waiting = FollowCemeraCenterCross.Me.transform.Find("waiting").gameObject;
                Assert.False(waiting.activeSelf);
                // A broken dwell resets the fill to zero, so the next dwell starts from empty.
                Assert.Equal(0f, waiting.transform.Find("progress").GetComponent<Image>().fillAmount);
                Assert.False(VrScene.Place("UIRoot/Vr3DUI/start_menu").activeSelf);

                List<string> seen = new List<string>();
                FollowCemeraCenterCross.RayCastStart start = r => seen.Add("start " + r.currentRayCastObject.name);
                FollowCemeraCenterCross.RayCastEnd end = r => seen.Add("end " + r.currentRayCastObject.name);
                FollowCemeraCenterCross.RayCastEnd longer = r => seen.Add("long " + r.currentRayCastObject.name);
                FollowCemeraCenterCross.RayCastCompleteAnimator complete = r => seen.Add("complete " + r.currentRayCastObject.name);
                // The events are static. They are removed in finally so a failing step leaves no
                // handler behind for later tests.
                FollowCemeraCenterCross.On_RayCastStart += start;
                FollowCemeraCenterCross.On_RayCastEnd += end;
                FollowCemeraCenterCross.On_RayCastLong += longer;
                FollowCemeraCenterCross.On_RayCastCompleteAnimator += complete;
                try
                {
                    // 130 frames passes the 2 s dwell, so long is raised before the animation
                    // completes.
                    s.Gaze(button, 130);
                    // Complete fires only when the WalkFocus animation ends, so the test ends it
                    // by hand.
                    VrScene.AnimationEnds(FollowCemeraCenterCross.Me.gameObject, "WalkFocus");
                    VrScene.Look(0, 180);
                    s.Host.Frames(2);
                }
                finally
                {
                    FollowCemeraCenterCross.On_RayCastStart -= start;
                    FollowCemeraCenterCross.On_RayCastEnd -= end;
                    FollowCemeraCenterCross.On_RayCastLong -= longer;
                    FollowCemeraCenterCross.On_RayCastCompleteAnimator -= complete;
                }
                // The events must arrive in exactly this order; a missing or repeated event fails
                // the test.
                Assert.Equal(new[] { "start start-stop-walk", "long start-stop-walk", "complete start-stop-walk", "end start-stop-walk" }, seen);
            }
        }
    
        // G10: the start menu of a dwelt-on item opens the replace view or the detail card (walking stops); the entity action
        // bar (opened for a chosen item) shows the replace view, closes by its close button, removes the item (selection
        // closed) and closes by keypad 9.
        [Fact]
        public void G10_StartMenuAndEntityActionBar()
        {
            using (VrScene s = new VrScene())
            {
                s.EnterVr(new Vector3(2.5f, 0, 2f));
                GameObject sofa = VrScene.HouseProduct("101");
                GameObject table = VrScene.HouseProduct("104");
                string ui = "UIRoot/Vr3DUI/";
                s.Gaze(sofa, 125);
                Assert.True(VrScene.Place(ui + "start_menu").activeSelf);
                s.GazeComplete(VrScene.Place(ui + "start_menu/replace_menu"));
                Assert.True(VrScene.Place(ui + "ReplaceView").activeSelf);
                Assert.False(VrScene.Place(ui + "start_menu").activeSelf);

                s.Gaze(table, 125);
                Assert.Same(table, Util.SpecialEntity);
                // Selecting the table puts the sofa back on the Entity layer.
                Assert.Equal(LayerMask.NameToLayer("Entity"), sofa.layer);
                Assert.True(VrScene.Place(ui + "start_menu").activeSelf);
                Assert.False(VrScene.Place(ui + "ReplaceView").activeSelf);
                s.GazeComplete(VrScene.Place(ui + "start_menu/detail_menu"));
                Assert.True(VrScene.Place(ui + "DetailView").activeSelf);
                Assert.False(VrScene.Place(ui + "start_menu").activeSelf);
                // The card is closed by hand before the entity bar is tested.
                VrScene.Place(ui + "DetailView").SetActive(false);

                GameObject bar = VrScene.Place(ui + "entity");
                // The part is passed, yet the selection is the whole sofa, as the next asserts
                // show.
                Vr3DUI.Me.OpenVrSelectEntityStatesBtn(VrScene.Part(sofa));
                s.Host.Frames(2);
                Assert.True(bar.activeSelf);
                Assert.Same(sofa, Util.SpecialEntity);
                Assert.Equal(FollowCemeraCenterCross.InWhichVROperatePattern.EntitySelecting, FollowCemeraCenterCross.current_state);
                GameObject close = VrScene.Place(ui + "close_menu");
                Assert.True(close.activeSelf);
                s.GazeComplete(VrScene.Place(ui + "entity/Replace"));
                Assert.True(VrScene.Place(ui + "entity/ReplaceView").activeSelf);
                Assert.False(VrScene.Place(ui + "entity/Remove").activeSelf);
                // Closing restores Remove, clears the selection and returns to free selecting.
                s.GazeComplete(close);
                Assert.False(bar.activeSelf);
                Assert.False(close.activeSelf);
                Assert.True(VrScene.Place(ui + "entity/Remove").activeSelf);
                Assert.Null(Util.SpecialEntity);
                Assert.Equal(FollowCemeraCenterCross.InWhichVROperatePattern.FreeSelecting, FollowCemeraCenterCross.current_state);

                Vr3DUI.Me.OpenVrSelectEntityStatesBtn(VrScene.Part(sofa));
                s.Host.Frames(2);
                s.GazeComplete(VrScene.Place(ui + "entity/Remove"));
                Assert.False(bar.activeSelf);
                Assert.Null(Util.SpecialEntity);

                Vr3DUI.Me.OpenVrSelectEntityStatesBtn(VrScene.Part(sofa));
                s.Host.Frames(2);
                Assert.True(bar.activeSelf);
                VrScene.Key(KeyCode.Keypad9);
                s.Host.Frames(2);
                Assert.False(bar.activeSelf);
                Assert.Equal(FollowCemeraCenterCross.InWhichVROperatePattern.FreeSelecting, FollowCemeraCenterCross.current_state);
            }
        }

        // G11: the action bar's move/rotate adds VrMoveEntity to the item; it then follows the gaze: on the floor where the
        // gaze meets it, against the living room's north wall (standing off by its depth, facing into the room).
        [Fact]
        public void G11_MoveFurnitureByHeadGaze()
        {
            using (VrScene s = new VrScene())
            {
                s.EnterVr(new Vector3(2.5f, 0, 2f));
                GameObject sofa = VrScene.HouseProduct("101");
                GameObject part = VrScene.Part(sofa);
                Vr3DUI.Me.OpenVrSelectEntityStatesBtn(part);
                s.Host.Frames(2);
                s.GazeComplete(VrScene.Place("UIRoot/Vr3DUI/entity/Move_Rotation"));
                // VrMoveEntity goes on the part, not on the sofa root.
                Assert.NotNull(part.GetComponent<VrMoveEntity>());
                Assert.Equal(FollowCemeraCenterCross.InWhichVROperatePattern.RotationOrMoveEntitySelecting, FollowCemeraCenterCross.current_state);

                VrScene.LookAt(new Vector3(0.5f, 0, 0));
                s.Host.Frames(2);
                Assert.Equal(0.5f, sofa.transform.position.x, 2);
                Assert.Equal(0f, sofa.transform.position.z, 2);
                // On the floor the height is always onFloorHigh, whatever point the gaze meets.
                Assert.Equal(UtilParam.Me.onFloorHigh.y, sofa.transform.position.y, 2);

                VrScene.LookAt(new Vector3(0, 1.2f, 2.95f));
                s.Host.Frames(2);
                Assert.Equal(1.2f, sofa.transform.position.y, 2);
                // The gaze meets the wall at z 2.95, and the sofa's centre stays 0.35–0.55 m in
                // front of it.
                Assert.InRange(sofa.transform.position.z, 2.4f, 2.6f);
                // Forward along -z faces away from the north wall, into the room.
                Assert.Equal(-1f, sofa.transform.forward.z, 2);
            }
        }

        // G13: the detail card of the dwelt-on item (start menu, detail) reads goods_detail and is_collected: name, price,
        // brand/material/size/style lines, the "collected" icon (the user keeps sofa 101 among the favourites); it turns to the head; closing it clears the text.
        [Fact]
        public void G13_ProductDetailCard()
        {
            using (VrScene s = new VrScene())
            {
                s.EnterVr(new Vector3(2.5f, 0, 2f));
                s.LogIn();
                GameObject sofa = VrScene.HouseProduct("101");
                s.Gaze(sofa, 125);
                s.GazeComplete(VrScene.Place("UIRoot/Vr3DUI/start_menu/detail_menu"));
                GameObject card = VrScene.Place("UIRoot/Vr3DUI/DetailView");
                Assert.True(card.activeSelf);
                TextMesh price = card.transform.Find("detailPrice").GetComponent<TextMesh>();
                Assert.True(s.Host.Until(() => price.text != ""));
                Assert.Equal("<size=20><color=#FAC03DFF>价格 ￥2999.00</color></size>", price.text);
                Assert.Contains("品牌：Oak & Co", card.transform.Find("detailText").GetComponent<TextMesh>().text);
                Assert.StartsWith("<size=18><color=#222222FF>", card.transform.Find("detailName").GetComponent<TextMesh>().text);
                Material collect = card.transform.Find("detailCollect").GetComponent<MeshRenderer>().sharedMaterial;
                Assert.True(s.Host.Until(() => collect.GetTexture("_DetailAlbedoMap") != null));
                // The icon is "yes" because this user keeps sofa 101 among the favourites; that
                // needs the login above.
                Assert.Equal("yes", collect.GetTexture("_DetailAlbedoMap").name);
                VrScene.LookAt(sofa);
                s.Host.Frames(1);
                // The card turns to face the same way as the head, within 1°.
                Assert.True(Vector3.Angle(VrScene.Place(VrScene.Head + "/Main Camera").transform.forward, card.transform.forward) < 1f);

                card.SetActive(false);
                // Hiding the card is enough to empty its text.
                Assert.Equal("", card.transform.Find("detailText").GetComponent<TextMesh>().text);
            }
        }

        // G14: the VR tip shows its text 1.2 m before the head, turned with it, and hides itself after 2.5 s. Its global event
        // (VrTipMessage) is raised by no code: the Player calls the listener's public TipMessage.
        [Fact]
        public void G14_TipMessage()
        {
            using (VrScene s = new VrScene())
            {
                s.EnterVr();
                VrScene.Look(0, 90);
                // The public listener is called directly because nothing raises the global event.
                Program.Execute("VrTip.TipMessage(\"已加入购物车\")");
                GameObject tip = VrScene.Place("UIRoot/VrTip");
                Transform head = VrScene.Place(VrScene.Head).transform;
                Assert.True(tip.activeSelf);
                Assert.Equal("已加入购物车", tip.GetComponent<TextMesh>().text);
                // The tip sits 1.2 m along the head's own forward axis.
                Assert.True(Vector3.Distance(head.TransformPoint(new Vector3(0, 0, 1.2f)), tip.transform.position) < 0.001f);
                Assert.Equal(90f, tip.transform.eulerAngles.y, 2);
                // 140 frames is about 2.33 s, still shown. 20 more frames makes about 2.67 s, past
                // the 2.5 s.
                s.Host.Frames(140);
                Assert.True(tip.activeSelf);
                s.Host.Frames(20);
                Assert.False(tip.activeSelf);
                Assert.Equal("", tip.GetComponent<TextMesh>().text);
            }
        }

        // G15: the gaze completed on the walk button starts walking: the player moves along the flat gaze direction (0.15 m/s)
        // and the button shows "stop"; completed again, the walk stops.
        [Fact]
        public void G15_WalkByGaze()
        {
            using (VrScene s = new VrScene())
            {
                s.EnterVr();
                GameObject button = VrScene.Place("UIRoot/Vr3DUI/gogo/start-stop-walk");
                Transform player = VrScene.Place("WorldRoot/Player").transform;
                s.GazeComplete(button);
                Assert.Equal("停", button.GetComponent<MeshRenderer>().sharedMaterial.GetTexture("_DetailAlbedoMap").name);
                Vector3 from = player.position;
                // The head pitches 10° down, yet the walk stays flat. At yaw 90 it runs along +x
                // only.
                VrScene.Look(10, 90);
                s.Host.Frames(60);
                Vector3 walked = player.position - from;
                // 60 frames is 1 s, which at 0.15 m/s gives 0.15 m.
                Assert.Equal(0.15f, walked.x, 2);
                Assert.Equal(0f, walked.y, 3);
                Assert.Equal(0f, walked.z, 2);

                s.GazeComplete(button);
                Assert.Equal("走", button.GetComponent<MeshRenderer>().sharedMaterial.GetTexture("_DetailAlbedoMap").name);
                from = player.position;
                VrScene.Look(10, 90);
                s.Host.Frames(30);
                // Once stopped, 30 more frames must leave the player exactly where it was.
                Assert.Equal(from, player.position);
            }
        }

        // G16: in room 0 of the loaded house the door label names the other room (2, the bedroom) and stands at their door,
        // hidden until the occlusion culler sees the door (events 212/213 from IOClodDoorInVR), turned to the head and sized by
        // distance; the gaze completed on it teleports the player (and the head the Mojing controller carries) to that room's
        // station and loads its channel; key Y stacks the labels.
        [Fact]
        public void G16_QuickGoDoorLabels()
        {
            using (VrScene s = new VrScene())
            {
                s.Host.Until(() => Time.realtimeSinceStartup > 2.5f);
                s.EnterVr();
                Transform content = VrScene.Place("UIRoot/Vr3DUI/QuickGoSpace/Content").transform;
                // Only the other room gets a label.
                Assert.Equal(1, content.childCount);
                Transform label = content.Find("2");
                Assert.Equal(3f, label.position.x);
                Assert.Equal(-2f, label.position.z);
                float stacked = label.position.y;
                Assert.Equal(1f, stacked, 3);
                Assert.Equal("主卧", label.Find("detailText").GetComponent<TextMesh>().text);
                Assert.NotNull(VrScene.Place("house_501/men/door-0").GetComponent<IOClodDoorInVR>());
                s.Host.Frames(2);
                // The label is hidden until the culler reports the door as seen.
                Assert.False(label.gameObject.activeSelf);

                // This console command reports the door as seen, which raises the culler's event.
                Program.Execute("vrsee house_501/men/door-0");
                s.Host.Frames(1);
                Assert.True(label.gameObject.activeSelf);
                Transform head = VrScene.Place(VrScene.Head + "/Main Camera").transform;
                float d = Vector3.Distance(head.position, new Vector3(3, 1, -2));
                // The label grows with distance. At d 2 the scale is 3; at d 4 it is 3 + 2 × 1.5 =
                // 6.
                Assert.Equal(3 + (d - 2) * 1.5f, label.localScale.x, 3);
                Program.Execute("vrsee house_501/men/door-0 hide");
                Assert.False(label.gameObject.activeSelf);
                Program.Execute("vrsee house_501/men/door-0");

                // The label is moved away so key Y is seen to put it back at the door at its
                // stacked height.
                label.position = Vector3.zero;
                VrScene.Key(KeyCode.Y);
                s.Host.Frames(1);
                Assert.Equal(new Vector3(3, stacked, -2), label.position);

                s.GazeComplete(label.Find("label").gameObject);
                s.Host.Frames(2);
                Transform player = VrScene.Place("WorldRoot/Player").transform;
                // The teleport puts the player on room 2's station.
                Assert.Equal(new Vector3(6, 0, -2), player.position);
                // The head rides 1.6 m above the player's station.
                Assert.True(Vector3.Distance(new Vector3(6, 1.6f, -2), VrScene.Place(VrScene.Head).transform.position) < 0.001f);
                Assert.True(s.Host.Until(() => UtilParam.Me.channel == 2));
                // After the move the labels are rebuilt from room 2's side, so it now names room
                // 0.
                Assert.True(s.Host.Until(() => content.Find("0") != null && content.Find("2") == null));
            }
        }

        // G12: in a loaded house, the replace view of the dwelt-on sofa lists its category's goods (goods_list, cat 11) on a
        // ring of three; Next turns the ring; Current replaces the sofa: the chosen one is loaded below the floor, the old one
        // sinks and is removed, the new one rises into its place (RepObj_Replace_Success).
        [Fact]
        public void G12_ReplaceCarousel()
        {
            using (VrScene s = new VrScene())
            {
                s.EnterVr(new Vector3(2.5f, 0, 2f));
                GameObject sofa = VrScene.HouseProduct("101");
                Vector3 place = sofa.transform.position;
                s.Gaze(sofa, 125);
                Assert.Same(sofa, Util.SpecialEntity);
                s.GazeComplete(VrScene.Place("UIRoot/Vr3DUI/start_menu/replace_menu"));
                Transform ring = VrScene.Place("UIRoot/Vr3DUI/ReplaceView/TowerCircleList").transform;
                Assert.True(s.Host.Until(() => ring.GetComponentsInChildren<CustomCircleItem>().Length == 3));
                CustomCircleList list = ring.GetComponent<CustomCircleList>();
                Assert.Equal(3, list.DataCount);
                Assert.Equal(1, list.SelectedIndex);

                s.GazeComplete(VrScene.Place("UIRoot/Vr3DUI/ReplaceView/Next"));
                Assert.Equal(2, list.SelectedIndex);
                VrScene.Look(0, 180);
                s.Host.Frames(40);

                object replaced = null;
                UtilEventHandler done = o => replaced = o;
                // The listener is registered before Current is completed so the success event
                // cannot be missed.
                UtilGlobalEvent.Me.RegisterEvent((int)RepObjEvent.RepObj_Replace_Success, done);
                // SelectedIndex and the selected item's own Index count differently: after Next
                // they read 2 and 1.
                Assert.Equal(1, list.GetSelectedCustomCircleItem().Index);
                s.GazeComplete(VrScene.Place("UIRoot/Vr3DUI/ReplaceView/Current"));
                Assert.True(s.Host.Until(() => replaced != null));
                TbProduct_Rep_Obj now = (TbProduct_Rep_Obj)replaced;
                Assert.Null(VrScene.HouseProduct("101"));
                // The new product ends exactly where the old one stood, once its rise is finished.
                Assert.True(Vector3.Distance(place, now.P_MainAssetObject.transform.position) < 0.001f);
                Assert.Equal(11, now.P_LayoutType);
                Assert.Equal("102", now.P_ID);
            }
        }
}
}
