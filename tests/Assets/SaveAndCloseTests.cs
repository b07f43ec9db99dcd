/*
 * Covers tearing down and saving a scene: closing the whole 3D scene, unloading and reloading only
 * the house, and saving a design set to the server. Saved designs are then fetched and reopened to
 * check what was stored. Progress is observed through static events on TbDesignSet_SceneData_Obj,
 * TbAssetsManager and TbServerBridge, plus a global event that carries the JSON sent.
 */
using System.Collections.Generic;
using Oblavel;
using Oblavel.AssetBundleManager;
using SimpleJSON;
using UnityEngine;
using Xunit;

namespace Tests.Assets
{
    // C11, C12: closing the 3D scene and saving the design to the server.
    public class SaveAndCloseTests
    {
        [Fact]
        public void C11_ClosingShutsDownTheProductsAndTheHouse()
        {
            using (World w = new World())
            {
                w.Open("31", Start3DSceneOption.Start_DesignSet, "101", "104");
                bool closing = false;
                TbDesignSet_SceneData_Obj._on_DesignSet_StartClosing3DScene += d => closing = true;
                GameObject house = GameObject.Find("house_501");
                GameObject sofa = World.Product("101").P_MainAssetObject;

                // The start-closing event fires within the call. The house, the sofa and the
                // design set's init flag clear only over later frames.
                World.Manager.AskTo_Close_3DScene();
                Assert.True(closing);
                w.Until(() => house == null && sofa == null && !World.DesignSet.P_IsInit, "house and sofa gone");
                Assert.Null(World.House);
                // With no scene left, no empty-scene element reports a changeable material or
                // texture.
                Assert.False(World.Manager.Ask_IfEmptyScene_Element_HasChangable_MaterialOrTexture());
            }
        }

        [Fact]
        public void C11_StoppingOrUnloadingTheHouseReleasesItsScene()
        {
            using (World w = new World())
            {
                w.Open("501", Start3DSceneOption.Start_EmptyScene);
                TbEmptyScene_Rep_Obj house = World.House;
                // The position set before unloading survives in P_Pos after the scene root is
                // destroyed one frame later.
                house.SetTransform_Pos(new Vector3(0, 0.5f, 0));
                GameObject root = house.P_MainAssetObject;
                Assert.Equal(new Vector3(0, 0.5f, 0), root.transform.position);
                World.Manager.AskToStop_Scene_LoadProcess_Or_Unload();
                w.Host.Frames(1);
                Assert.True(root == null);
                Assert.False(house.Pb_IsSceneLoaded);
                Assert.Equal(new Vector3(0, 0.5f, 0), house.P_Pos);
                // Reloading the house is asynchronous, but shutting it down clears
                // Pb_IsSceneLoaded within the call.
                World.Manager.AskTo_DownloadAndLoad_EmptyScene();
                w.Until(() => house.Pb_IsSceneLoaded, "the house again");
                World.Manager.AskTo_ShutDown_Scene();
                Assert.False(house.Pb_IsSceneLoaded);
            }
        }

        [Fact]
        public void C12_SavingSendsTheDesignToTheServerAsNewOrOverTheCurrentOne()
        {
            // Saving needs a logged-in user; the last test shows that without one the save never
            // starts.
            using (World w = new World(login: true))
            {
                w.Open("31", Start3DSceneOption.Start_DesignSet, "101", "104");
                // This product sits at the origin. The save is expected to leave it out and drop
                // it from the scene, so three products are sent: 101, 104 and 108.
                TbProduct_Rep_Obj stray = World.Manager.AskToAdd_NewProduct("105", 9, 0, Vector3.zero, Vector3.zero, true);
                w.Until(() => stray.Pb_IsMainGameObjectLoaded, "a product left at the origin");
                // The table is moved only in the scene, so the saved posX of 1.5 shows that the
                // save reads positions from the models.
                World.Product("104").P_MainAssetObject.transform.position = new Vector3(1.5f, 0, 0);
                List<bool> results = new List<bool>();
                bool preSave = false;
                TbAssetsManager._on_AssetsManager_SaveDesignSetData_PreSave += m => preSave = true;
                TbAssetsManager._on_AssetsManager_SaveDesignSetData_Finished += (m, ok) => results.Add(ok);
                JSONNode sent = null;
                UtilGlobalEvent.Me.RegisterEvent((int)UtilGlobalEvent.EventType.AppSaveEmptyScene, o => sent = (JSONNode)o);
                string newId = null;
                TbServerBridge._OnUpload3DSavedData += (s, e, m, r, id) => newId = id;

                // SaveNew sends method add with the empty scene's id and its dependency bundle
                // list, and the server answers with the new design id 35.
                World.Manager.AskToSave_SceneData(TbSaveOption.SaveNew, "Oak copy");
                w.Until(() => results.Count == 1, "the first save");
                Assert.True(preSave);
                Assert.True(results[0]);
                Assert.Equal("add", sent["method"].Value);
                Assert.Equal("501", sent["empty_scene"]["AB_id"].Value);
                Assert.Equal("1002", sent["empty_scene"]["used_bunds"][0]["Dep_Bundle_Id"].Value);
                Assert.Null(World.Product("105"));
                Assert.Equal(3, sent["included_prod"].Count);
                Assert.Equal("35", newId);

                // OverrideCurrent sends method edit, and the answer carries the current id 31.
                World.Manager.AskToSave_SceneData(TbSaveOption.OverrideCurrent, "Oak, renamed");
                w.Until(() => results.Count == 2, "the second save");
                Assert.Equal("edit", sent["method"].Value);
                Assert.Equal("31", newId);

                string json = null;
                TbServerBridge._onGet_DesignWork_3DScene_Data_Json += (s, e, m, r, from, lut) => json = r;
                TbServerBridge.Singleton.Tb_Get_DesignWork_3DScene_Data("31", null);
                w.Until(() => json != null, "the saved design");
                JSONNode saved = JSONNode.Parse(json);
                Assert.Equal("Oak, renamed", saved["design_set_name"].Value);
                // Index 1 of included_prod is the table, the second product of design 31.
                Assert.Equal("1.5", saved["included_prod"][1]["AB_trans"]["posX"].Value);

                // Reopening design 31 shows that the save kept the wall paint and the table's
                // moved position.
                w.Open("31", Start3DSceneOption.Start_DesignSet, "101", "104");
                MeshRenderer wall = GameObject.Find("house_501/Rooms/Living/Wall").GetComponent<MeshRenderer>();
                w.Until(() => wall.sharedMaterial.name == "mat_cream_paint", "the saved wall paint, reopened");
                Assert.Equal(new Vector3(1.5f, 0, 0), World.Product("104").P_MainAssetObject.transform.position);
            }
        }

        [Fact]
        public void C12_SavingLoggedOutAsksTheNativeAppToLogIn()
        {
            using (World w = new World())
            {
                w.Open("501", Start3DSceneOption.Start_EmptyScene);
                bool preSave = false;
                TbAssetsManager._on_AssetsManager_SaveDesignSetData_PreSave += m => preSave = true;
                // Without login the pre-save event never fires, even after ten frames.
                World.Manager.AskToSave_SceneData(TbSaveOption.SaveNew, "Mine");
                w.Host.Frames(10);
                Assert.False(preSave);
            }
        }
    }
}
