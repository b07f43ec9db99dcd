/*
 * Checks the automatic grouping of nearby furniture after a room layout is saved and loaded again,
 * and the toolbar's split and join of a group. CombineUtil is taken from its TSingleton, and its
 * all_combine_list and its Object_to_Combine lookup are what the test asserts on.
 */
using Oblavel.AssetBundleManager;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests.Editing
{
    // E18: grouping nearby furniture of the player's room into combinations.
    public class CombineTests
    {
        [Fact]
        public void E18_AutoCombineGroupsNearbyPiecesAndToolbarSplitsAndJoins()
        {
            using (Scene s = new Scene())
            {
                s.Hud();
                s.Product("101", new Vector3(0f, 0f, 2.2f), 180f);
                s.Product("104", new Vector3(0f, 0f, 1.33f), 0f);
                s.Product("105", new Vector3(0f, 0f, -2.6f), 0f);
                // The bed is in channel 2, space 15, away from the other three. After the reload
                // its old object is gone, and only three products come back.
                TbProduct_Rep_Obj bed = s.Product("106", new Vector3(6f, 0f, 1.5f), 180f, channel: 2, spaceName: 15);
                CombineUtil combine = TSingleton<CombineUtil>.Me;

                // the room's layout saved and laid out again (designconvert): once all is in, the program combines the room
                UIManagerController.Me.save();
                // loads rebuilds the room from the save; Until waits both for a group to exist and
                // for all three reloaded models to be present.
                UIManagerController.Me.loads();
                System.Func<string, TbProduct_Rep_Obj> product = id => TbAssetsManager.Singleton.AskToGet_AllProductsLists().Find(p => p.P_ID == id);
                Assert.True(s.Until(() => combine.all_combine_list.Count > 0 && TbAssetsManager.Singleton.AskToGet_AllProductsLists().Count == 3
                    && TbAssetsManager.Singleton.AskToGet_AllProductsLists().TrueForAll(p => p.P_MainAssetObject != null)));
                // The products are looked up again by id, taking the records the reload produced.
                TbProduct_Rep_Obj sofa = product("101"), table = product("104"), tv = product("105");
                Assert.True(bed.P_MainAssetObject == null);
                // There are two groups: the sofa with the table, and the TV alone at z -2.6.
                Assert.Equal(2, combine.all_combine_list.Count);
                CombineData group = combine.Object_to_Combine(sofa.P_MainAssetObject);
                Assert.Same(group, combine.Object_to_Combine(table.P_MainAssetObject));
                Assert.NotSame(group, combine.Object_to_Combine(tv.P_MainAssetObject));
                Assert.Equal("combine-" + sofa.P_MainAssetObject.name, group.combineObject.name);
                CombineTag tag = group.combineObject.GetComponent<CombineTag>();
                // The group's centre z of 1.79 appears as y in project_center_position and as z of
                // the combine object. It lies between the sofa's z of 2.2 and the table's z of
                // 1.33.
                Scene.Near(new Vector3(0f, 1.79f, 0f), tag.project_center_position);
                Scene.Near(new Vector3(0f, 0f, 1.79f), group.combineObject.transform.position);
                // The half sizes are sorted so the check does not depend on whether x or z holds
                // the longer side: 0.86 and 1.
                float[] half = new[] { tag.size.x, tag.size.z }.OrderBy(v => v).ToArray();
                Scene.Near(0.86f, half[0]);
                Scene.Near(1f, half[1]);

                // Selecting the table makes it the piece that UnCombine takes out. The group's
                // centre then moves to the sofa's z of 2.2, and JoinCombine brings the table back
                // and the centre back to 1.79.
                UtilToolFunction.ShowExtent(table.P_MainAssetObject, table.P_MainAssetObject);
                EditorTool.Me.UnCombine();
                Assert.Null(combine.Object_to_Combine(table.P_MainAssetObject));
                Scene.Near(new Vector3(0f, 2.2f, 0f), group.project_center_position);
                EditorTool.Me.JoinCombine();
                Assert.Same(group, combine.Object_to_Combine(table.P_MainAssetObject));
                Scene.Near(new Vector3(0f, 1.79f, 0f), group.project_center_position);
            }
        }
    }
}
