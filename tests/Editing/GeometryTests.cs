/*
 * Checks the placement helpers of UtilToolFunction and the mesh-bound extension methods in a test
 * Scene. It covers the bounds of rotated and hanging models, which way a wall or door faces from a
 * point, attach links, and the mapping between room tags, channels and space ids.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests.Editing
{
    // E24: the placement helpers every placement job rests on.
    public class GeometryTests
    {
        [Fact]
        public void E24_BoundsWallAndDoorDirectionsAttachLinksAndRoomTags()
        {
            using (Scene s = new Scene())
            {
                GameObject sofa = s.Product("101", new Vector3(1f, 0f, 1f), 90f).P_MainAssetObject;
                GameObject frame = sofa.transform.Find("Frame_2").gameObject;
                // The sofa is turned 90 degrees, so its frame's world extents are 1 on x and 0.45
                // on z; measured against the house, the two values trade places.
                Scene.Near(new Vector3(1f, 0.2f, 1f), frame.MeshBoundCenter());
                Scene.Near(new Vector3(1f, 0.2f, 0.45f), frame.MeshBoundExtentsSize());
                Scene.Near(new Vector3(0.45f, 0.2f, 1f), frame.MeshBoundExtentsSize(s.House));
                GameObject lamp = s.Product("110", new Vector3(1f, 2.8f, 0f), 0f).P_MainAssetObject;
                // Measured against the lamp itself, the body's centre is 0.25 below the lamp's
                // pivot at y 2.8.
                Scene.Near(new Vector3(1f, 2.55f, 0f), lamp.transform.Find("body").gameObject.MeshBoundCenter(lamp));

                Collider north = s.House.transform.Find("Rooms/Living/Wall").GetComponent<Collider>();
                Collider east = s.House.transform.Find("Rooms/Living/WallEast").GetComponent<Collider>();
                // The returned normal points to the side of the wall the point is on: z 2 gives
                // back and z 3.5 gives forward, while x 2 against the east wall gives left.
                Scene.Near(Vector3.back, UtilToolFunction.WallNormalDirector(north, new Vector3(0f, 1f, 2f)));
                Scene.Near(Vector3.forward, UtilToolFunction.WallNormalDirector(north, new Vector3(0f, 1f, 3.5f)));
                Scene.Near(Vector3.left, UtilToolFunction.WallNormalDirector(east, new Vector3(2f, 1f, 0f)));
                // Key is the facing direction, and Value is the point moved onto the wall face at
                // z 2.95, keeping its x and y.
                KeyValuePair<Vector3, Vector3> facing = UtilToolFunction.WallOrWindowForwardDirect(north, new Vector3(0.5f, 1f, 2f));
                Scene.Near(Vector3.back, facing.Key);
                Scene.Near(new Vector3(0.5f, 1f, 2.95f), facing.Value);

                GameObject door = s.House.transform.Find("men/door-0").gameObject;
                // The answer depends on where the viewer stands: after the player root moves to
                // (6, 0, -2), the same door gives right instead of left.
                Scene.Near(Vector3.left, UtilToolFunction.ObjectInDoorDirection(door, Util.MainCameraObj));
                Util.PlayerRoot.transform.position = new Vector3(6f, 0f, -2f);
                Scene.Near(Vector3.right, UtilToolFunction.ObjectInDoorDirection(door, Util.MainCameraObj));

                TbProduct_Rep_Obj table = s.Product("104", new Vector3(0f, 0f, 0f), 0f);
                TbProduct_Rep_Obj vase = s.Product("112", new Vector3(0f, 0.42f, 0f), 0f);
                BaseTag tableTag = table.P_MainAssetObject.GetComponent<BaseTag>();
                BaseTag vaseTag = vase.P_MainAssetObject.GetComponent<BaseTag>();
                // Attaching twice still leaves one link each way, and attaching the table back
                // onto the vase adds nothing to the table's attach list.
                UtilToolFunction.AttachGameObject(vase.P_MainAssetObject, table.P_MainAssetObject);
                UtilToolFunction.AttachGameObject(vase.P_MainAssetObject, table.P_MainAssetObject);
                Assert.Equal(new[] { table.P_MainAssetObject }, vaseTag.attach.ToArray());
                Assert.Equal(new[] { vase.P_MainAssetObject }, tableTag.attached.ToArray());
                UtilToolFunction.AttachGameObject(table.P_MainAssetObject, vase.P_MainAssetObject);
                Assert.Empty(tableTag.attach);

                // The named room tag maps to channel 2, Untagged2 to 0 and plain Untagged to -1.
                // Channels 2 and 0 map to space ids 15 and 9, which match the bed marker's own
                // values.
                Assert.Equal(2, UtilToolFunction.tag_to_channel("主卧"));
                Assert.Equal(0, UtilToolFunction.tag_to_channel("Untagged2"));
                Assert.Equal(-1, UtilToolFunction.tag_to_channel("Untagged"));
                Assert.Equal("主卧", UtilToolFunction.channel_to_tag(2));
                Assert.Equal(15, UtilToolFunction.channel_to_spaceId(2));
                Assert.Equal(9, UtilToolFunction.channel_to_spaceId(0));
                Oblavel.ProductMarkerInfo marker = s.House.transform.Find("TbSceneMarkers/bed").GetComponent<Oblavel.ProductMarkerInfo>();
                Assert.Equal(15, marker.SpaceName);
                Assert.Equal(2, marker.ChannelIndex);
                Assert.Equal(new[] { 21 }, marker.SelectTypes.ToArray());
            }
        }
    }
}
