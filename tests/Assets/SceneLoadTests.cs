/*
 * Follows a scene request from the server bridge or the manager through to a built scene: the
 * design's data, the house bundle, the start room's products and the player position. It then
 * switches rooms through the loading panel. Design-set ids such as 31 and 32 name a house and
 * products grouped by channel, while empty-scene ids such as 501 and 502 load a house alone.
 */
using System.Collections.Generic;
using Oblavel;
using Oblavel.AssetBundleManager;
using UnityEngine;
using Xunit;

namespace Tests.Assets
{
    // C1-C5: a scene load from the request to the house and the start room's furniture in the scene; room switching.
    public class SceneLoadTests
    {
        /// <summary>
        /// Yields a WaitforChannelLoad and only then runs the callback, so the callback marks the
        /// point where a channel load has finished.
        /// </summary>
        static System.Collections.IEnumerator WaitForRoom(System.Action then)
        {
            yield return new WaitforChannelLoad();
            then();
        }

        [Fact]
        public void C1_LoadRequestReachesTheManagerAndBuildsTheScene()
        {
            using (World w = new World())
            {
                w.Open("31", Start3DSceneOption.Start_DesignSet, "101", "104");

                // UtilParam.Me keeps the requested id and the scene mode. A design-set start gives
                // recommend_project and leaves DesignUI hidden.
                Assert.Equal("31", UtilParam.Me.designWorkIdOrEmptySceneId);
                Assert.Equal(SceneOpe.recommend_project, UtilParam.Me.currentScene);
                Assert.False(DesignUI.Me.visible);
                Assert.Equal("31", World.Manager.Get_CurrentDesignWorkId());
                Assert.Equal("501", World.Manager.Get_CurrentEmptySceneId());
                // The permissions arrive after the scene is built, so they are polled.
                w.Until(() => UtilParam.Me.current_3d_priv != null, "3D permissions");
                Assert.Equal("推荐方案", UtilParam.Me.current_3d_priv.name);

                Assert.NotNull(GameObject.Find("house_501/Rooms/Living/Wall"));
                Transform sofa = World.Product("101").P_MainAssetObject.transform;
                Assert.Equal("sofa_oak_2(Clone)", sofa.name);
                Assert.Equal(new Vector3(1, 0, 2), sofa.position);
                // The 180-degree yaw comes from the design data. It is compared to three decimals
                // because eulerAngles is computed from a quaternion.
                Assert.Equal(180f, sofa.eulerAngles.y, 3);
                Assert.Equal(new Vector3(1, 0, 0.8f), World.Product("104").P_MainAssetObject.transform.position);
            }
        }

        [Fact]
        public void C2_DesignSetGroupsProductsByChannelAndReportsItsData()
        {
            using (World w = new World())
            {
                List<string> seen = new List<string>();
                // These handlers record the data-ready sequence: basic data first, then a
                // per-product update with the number still pending, then the all-ready event with
                // its list of failures.
                TbDesignSet_SceneData_Obj._on_DesignSet_BasicData_Ready += d => seen.Add("basic");
                TbDesignSet_SceneData_Obj._on_DesignSet_Prepare_RepData_Updated += (d, p, left) => seen.Add(p.P_ID + " left " + left);
                TbDesignSet_SceneData_Obj._on_DesignSet_AllDataReady_FromInit += (d, bad) => seen.Add("all ready, bad " + (bad == null ? 0 : bad.Length));

                // Loading the design set directly through the manager brings in the data and the
                // house but, as the last assertion shows, not the product models.
                World.Manager.AskToLoad_DesignSet("31", true);
                w.Until(() => World.HouseLoaded && seen.Contains("all ready, bad 0"), "design data and house");

                TbDesignSet_SceneData_Obj set = World.DesignSet;
                Assert.Equal("Warm oak living", set.P_DesignSet_Name);
                // Products are grouped by channel in design order: 101 and 104 in channel 0, and
                // 108 in channel 1.
                Assert.Equal(new[] { "101", "104" }, set.DicGet_ChannelToAllProds_GetProductList_InChannel(0).ConvertAll(p => p.P_ID).ToArray());
                Assert.Equal("108", set.DicGet_ChannelToAllProds_GetProductList_InChannel(1)[0].P_ID);
                Assert.Equal(new Vector3(0, 0, -2.5f), World.Manager.AskToGet_PlayerTransInfo(0).Pos);
                Assert.Equal("3", set.DicGetLocalId_Prods_To_LocalId(World.Product("108")));
                Assert.Equal("basic", seen[0]);
                // The last per-product update reports 0 left.
                Assert.Contains(seen, s => s.EndsWith(" left 0"));
                MeshRenderer wall = GameObject.Find("house_501/Rooms/Living/Wall").GetComponent<MeshRenderer>();
                // Wall paint is applied after the house appears, so it is polled. Its changeable
                // slot keeps a texture scale of (2,2).
                w.Until(() => wall.sharedMaterial.name == "mat_cream_paint", "the saved wall paint");
                Assert.Equal(new Vector2(2, 2), wall.sharedMaterial.GetTextureScale(TbAmConstantData.MattChangableSlotName));
                Assert.False(World.Product("101").Pb_IsMainGameObjectLoaded);
            }
        }

        [Fact]
        public void C2_HallModeMergesEveryRoomIntoTheHall()
        {
            using (World w = new World())
            {
                // The last argument true starts hall mode. The scene mode becomes brands_project,
                // and all three products, including 108 from channel 1, count in channel 0.
                TbServerBridge.Singleton.TbCommand_To_Load_Scene("31", Start3DSceneOption.Start_DesignSet, EditOption.CanEdit, 0, true);
                w.Until(() => World.HouseLoaded && World.Product("108") != null && World.Product("108").Pb_IsMainGameObjectLoaded, "all three products in the hall");
                Assert.Equal(SceneOpe.brands_project, UtilParam.Me.currentScene);
                Assert.Equal(3, World.Manager.AskToGet_ProductCounts_InChannl(0));
            }
        }

        [Fact]
        public void C3_EmptyHouseLoadsAndCanBeSwappedKeepingTheProducts()
        {
            using (World w = new World())
            {
                // An empty-scene start sets diy_project and loads no products. The floor keeps its
                // own material and a skybox is set.
                w.Open("501", Start3DSceneOption.Start_EmptyScene);
                Assert.Equal(SceneOpe.diy_project, UtilParam.Me.currentScene);
                Assert.Equal(0, World.Manager.AskToGet_ProductsCount());
                Assert.Equal("Floor", GameObject.Find("house_501/Rooms/Living/Floor").GetComponent<MeshRenderer>().sharedMaterial.name);
                Assert.NotNull(RenderSettings.skybox);

                TbProduct_Rep_Obj added = World.Manager.AskToAdd_NewProduct("103", 9, 0, new Vector3(0, 0, 1), Vector3.zero, true);
                w.Until(() => added.Pb_IsMainGameObjectLoaded, "added product");
                // Swapping the house keeps the added product and destroys house_501. It also moves
                // the player to the new house's start point (1,0,-2).
                World.Manager.AskToLoad_NewEmptyScene_KeepExistingProducts("502", true);
                w.Until(() => World.HouseLoaded && World.House.P_ID == "502", "the other house");
                Assert.Null(GameObject.Find("house_501"));
                Assert.NotNull(GameObject.Find("house_502/Rooms/Bedroom/Floor"));
                Assert.Equal(1, World.Manager.AskToGet_ProductsCount());
                Assert.Equal(new Vector3(1, 0, -2), World.Manager.AskToGet_PlayerTransInfo(0).Pos);
            }
        }

        [Fact]
        public void C4_LoadedHouseGetsItsTapHandlersAndThePlayerStandsAtTheCheckIn()
        {
            using (World w = new World())
            {
                w.Open("32", Start3DSceneOption.Start_DesignSet);
                w.Until(() => Util.SceneRoot != null, "scene root");
                // The loaded house becomes Util.SceneRoot. Walls get WallTapMe, floors get
                // FloorTapMe, and the root gets IntelligenceLayout.
                Assert.Equal("house_502", Util.SceneRoot.name);
                Assert.NotNull(GameObject.Find("house_502/Rooms/Bedroom/Wall").GetComponent<WallTapMe>());
                Assert.NotNull(GameObject.Find("house_502/Rooms/Bedroom/Floor").GetComponent<FloorTapMe>());
                Assert.NotNull(Util.SceneRoot.GetComponent<IntelligenceLayout>());
                // The player stands at (1,0,-2) facing 90 degrees, and the screen is set to
                // landscape left.
                Assert.Equal(new Vector3(1, 0, -2), Util.PlayerRoot.transform.position);
                Assert.Equal(90f, Util.PlayerRoot.transform.eulerAngles.y, 3);
                Assert.Equal(ScreenOrientation.LandscapeLeft, Screen.orientation);
            }
        }

        [Fact]
        public void C5_SwitchingRoomsUnloadsTheOldRoomAndLoadsTheNewOne()
        {
            using (World w = new World())
            {
                w.Open("31", Start3DSceneOption.Start_DesignSet, "101", "104");
                List<int> finished = new List<int>();
                TbDesignSet_SceneData_Obj._on_DesignSet_Load_AllProducts_InChannel_Finished += (d, ch, failed) => finished.Add(ch);
                List<byte> rooms = new List<byte>();
                LoadingPanel.Me.on_load_channel += (panel, ch) => rooms.Add(ch);
                // realtimeSinceStartup counts from the start of the run, so this waits until 2.5 s
                // have passed, beyond the two seconds named.
                w.Until(() => Time.realtimeSinceStartup > 2.5f, "the panel's two-second guard");

                bool waited = false;
                // The coroutine must still be waiting two frames later, before any room load has
                // been asked for.
                World.Manager.StartCoroutine(WaitForRoom(() => waited = true));
                w.Host.Frames(2);
                Assert.False(waited);
                // Switching to room 1 loads 108 and unloads channel 0's products. The panel
                // reports the room once, and UtilParam.Me.channel follows it.
                LoadingPanel.Me.LoadWhichChannel(1);
                w.Until(() => finished.Contains(1) && World.Product("108").Pb_IsMainGameObjectLoaded, "room 1 loaded");
                Assert.True(waited);
                Assert.Equal(new Vector3(-4.5f, 0, 1), World.Product("108").P_MainAssetObject.transform.position);
                Assert.False(World.Product("101").Pb_IsMainGameObjectLoaded);
                Assert.Equal(new byte[] { 1 }, rooms.ToArray());
                Assert.Equal(1, UtilParam.Me.channel);
                // The room now shown cannot be requested again.
                Assert.False(LoadingPanel.Me.CanLoadWhichChannel(1));
            }
        }
    }
}
