/*
 * Exercises product loading through a World fixture. Each test opens a World in a using block so
 * it is disposed at the end. It then drives products either directly or through World.Manager, and
 * calls w.Until to poll frames until an asynchronous load, unload or destroy has happened.
 * w.Host.Frames is used where a fixed number of frames must pass. Static event handlers and
 * singletons such as LoadingPanel.Me and UtilParam.Me are hooked before the action they observe,
 * so the recorded sequence can be checked afterwards.
 */
using System.Collections.Generic;
using Oblavel;
using Oblavel.AssetBundleManager;
using UnityEngine;
using Xunit;

namespace Tests.Assets
{
    // C6-C8, C19: product model objects, the design's product list, adding many with progress, instantiating and destroying.
    public class ProductTests
    {
        [Fact]
        public void C6_ProductObjectFetchesDownloadsAndInstantiatesWithAPreviewWhileLoading()
        {
            using (World w = new World())
            {
                // The preview is registered with the manager before the product exists, because
                // the PreLoad record below expects the product to report a preview at that point.
                GameObject preview = GameObject.CreatePrimitive(PrimitiveType.Cube);
                preview.name = "Loading";
                World.Manager.Set_LoadingPreviewObject(preview);
                List<string> seen = new List<string>();
                // Both handlers append to one list, so the equality check below tests order as
                // well as content: PreLoad must come before Completed, and each must appear
                // exactly once.
                TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_LoadAsset_PreLoad += (p, d) => seen.Add("preload, preview " + (p.LoadingPreviewObj_Return() != null));
                TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_LoadAsset_Completed += (p, d, ok) => seen.Add("completed " + ok);

                // Constructing the product starts its fetch without any manager call. The nine
                // strings are a transform in text form, and the first three give the position
                // (2,0,1) asserted below.
                TbProduct_Rep_Obj sofa = new TbProduct_Rep_Obj("102", 9, 0, true, null, new[] { "2", "0", "1", "0", "90", "0", "1", "1", "1" });
                w.Until(() => sofa.Pb_IsMainGameObjectLoaded, "the sofa");
                Assert.Equal(new[] { "preload, preview True", "completed True" }, seen.ToArray());
                // The instance name is the bundle asset's name plus Unity's (Clone) suffix. The
                // supplier name comes from the bundle data fetched for id 102.
                Assert.Equal("sofa_oak_3(Clone)", sofa.P_MainAssetObject.name);
                Assert.Equal(new Vector3(2, 0, 1), sofa.P_MainAssetObject.transform.position);
                Assert.Equal("Oak & Co", sofa.P_ABData.P_Object_SuppliersName);

                // SetTransform_AddToPos adds to the current position: (2,0,1) + (0,0,1) = (2,0,2).
                sofa.SetTransform_AddToPos(new Vector3(0, 0, 1));
                Assert.Equal(new Vector3(2, 0, 2), sofa.P_MainAssetObject.transform.position);
                // The model is moved directly in the scene, then TransInfo_RenewFrom_MainGameObj
                // reads it back, so P_Pos becomes (3,0,3).
                sofa.P_MainAssetObject.transform.position = new Vector3(3, 0, 3);
                sofa.TransInfo_RenewFrom_MainGameObj();
                Assert.Equal(new Vector3(3, 0, 3), sofa.P_Pos);

                // The model is kept in a local so the wait can watch the destroyed object itself.
                // Unity's overloaded == reports a destroyed object as null.
                GameObject model = sofa.P_MainAssetObject;
                World.Manager.AskToStop_AllProducts_LoadProcess_Or_Unload();
                w.Until(() => model == null, "the unloaded model destroyed");
                Assert.False(sofa.Pb_IsMainGameObjectLoaded);
                // The assertion runs straight after the call with no wait, so it only shows that
                // the request does not reload the model within the call.
                World.Manager.Ask_AllProducts_Re_DownloadAndLoad_IfNotLoaded_InChannel(0);
                Assert.False(sofa.Pb_IsMainGameObjectLoaded);
            }
        }

        [Fact]
        public void C6_ManagerBroadcastsReloadAndShutDownReachEveryProduct()
        {
            using (World w = new World())
            {
                // Opens design set 31. Later lines treat 101 and 104 as loaded right away, relying
                // on Open to wait for the listed ids.
                w.Open("31", Start3DSceneOption.Start_DesignSet, "101", "104");
                TbProduct_Rep_Obj table = World.Product("104");
                // Reload_RepData drops both the model and the product data at once, as the two
                // checks that follow show. The data comes back on its own, but the model only
                // returns after the channel-0 re-download broadcast.
                table.Reload_RepData();
                Assert.False(table.Pb_IsMainGameObjectLoaded);
                Assert.False(table.Pb_IsDataReady);
                w.Until(() => table.Pb_IsDataReady, "the table's data again");
                World.Manager.Ask_AllProducts_Re_DownloadAndLoad_IfNotLoaded_InChannel(0);
                w.Until(() => table.Pb_IsMainGameObjectLoaded, "the table again");

                // The sofa's model is grabbed before shutdown so its destruction can be polled.
                // After AskTo_ShutDown_AllProducts the table also reports no loaded model.
                GameObject sofa = World.Product("101").P_MainAssetObject;
                World.Manager.AskTo_ShutDown_AllProducts();
                w.Until(() => sofa == null, "the sofa destroyed");
                Assert.False(World.Product("104").Pb_IsMainGameObjectLoaded);
            }
        }

        [Fact]
        public void C7_ProductsAreAddedQueriedHiddenReplacedAndRemovedPerRoom()
        {
            using (World w = new World())
            {
                w.Open("31", Start3DSceneOption.Start_DesignSet, "101", "104");
                // The product joins the open design, and the assertion after loading expects it in
                // channel 0.
                TbProduct_Rep_Obj tv = World.Manager.AskToAdd_NewProduct("105", 9, 14, new Vector3(2, 0, 3), new Vector3(0, 90, 0), true);
                w.Until(() => tv.Pb_IsMainGameObjectLoaded, "the TV cabinet");
                Assert.Equal(0, tv.P_Channel);
                // Channel 0 holds 101, 104 and the new TV cabinet, making 3. The total of 4 also
                // counts 108, which design 31 places in channel 1.
                Assert.Equal(3, World.Manager.AskToGet_ProductCounts_InChannl(0));
                Assert.Equal(4, World.Manager.AskToGet_ProductsCount());
                Assert.Same(tv, World.Manager.AskToTry_GetProductsRepObj(tv.P_MainAssetObject));
                // Local ids are labels within the design: 104 holds "2", and 108 holds "3" in the
                // scene tests.
                Assert.Equal("2", World.Manager.AskToGet_LocalId_FromProductRep(World.Product("104")));

                World.Manager.AskTo_HideOrShow_AllProductsGameObject(false);
                Assert.False(tv.P_MainAssetObject.activeSelf);
                World.Manager.AskTo_HideOrShow_AllProductsGameObject(true);

                // The replacement is built directly, like the sofa in the first test, then swapped
                // in. Afterwards 101 disappears from the lookup and the linen product takes over
                // 101's local id "1".
                TbProduct_Rep_Obj linen = new TbProduct_Rep_Obj("103", 9, 0, true, null, new[] { "1", "0", "2", "0", "180", "0", "1", "1", "1" });
                Assert.True(World.Manager.AskToReplace_ProductWithNewProduct(World.Product("101"), linen));
                Assert.Null(World.Product("101"));
                Assert.Equal("1", World.Manager.AskToGet_LocalId_FromProductRep(linen));

                // Removal is reported once: the second call returns false because the TV is no
                // longer present, and the total drops from 4 to 3.
                Assert.True(World.Manager.AskToRemove_Product(tv));
                Assert.False(World.Manager.AskToRemove_Product(tv));
                Assert.Equal(3, World.Manager.AskToGet_ProductsCount());
                // Clearing channel 1 removes only 108, so channel 1 falls to 0 and the total from
                // 3 to 2. Clearing channel 0 then removes the remaining two.
                World.Manager.AskToRemove_ChannelProduct(1);
                Assert.Null(World.Product("108"));
                Assert.Equal(0, World.Manager.AskToGet_ProductCounts_InChannl(1));
                Assert.Equal(2, World.Manager.AskToGet_ProductsCount());
                World.Manager.AskToRemove_ChannelProduct(0);
                Assert.Equal(0, World.Manager.AskToGet_ProductsCount());
                // Length + 1 equal to 1 means the copy is empty once every channel has been
                // cleared.
                Assert.Equal(1, World.Manager.AskTo_CopyThenClear_CurrentProducts().Length + 1);

                // The setter clamps its input: 0 comes back as 1, and 50 as
                // TbAbsoluteData.DefaultMaxNumberOfAsyncProductLoads. The test therefore expects
                // that default to also act as the upper bound.
                World.Manager.Set_MaxAsyncProductLoads(0);
                Assert.Equal(1, World.Manager.P_MaxAsyncProductLoads);
                World.Manager.Set_MaxAsyncProductLoads(50);
                Assert.Equal(TbAbsoluteData.DefaultMaxNumberOfAsyncProductLoads, World.Manager.P_MaxAsyncProductLoads);
            }
        }

        [Fact]
        public void C7_NoProductCanBeAddedBeforeA3DSceneIsStarted()
        {
            using (World w = new World())
            {
                // With no scene started, the add returns null instead of a product, and removing
                // null reports false rather than throwing.
                Assert.Null(World.Manager.AskToAdd_NewProduct("105", 9, 0, Vector3.one, Vector3.zero));
                Assert.False(World.Manager.AskToRemove_Product(null));
            }
        }

        [Fact]
        public void C8_ManyNewProductsLoadWithProgressAndAreMadeTappable()
        {
            using (World w = new World())
            {
                // The house is empty, so the five batch products are the only ones counted.
                w.Open("501", Start3DSceneOption.Start_EmptyScene);
                List<Add_NewProduct_Struct> list = new List<Add_NewProduct_Struct>();
                string[] ids = { "101", "102", "103", "104", "105" };
                for (int i = 0; i < ids.Length; i++)
                {
                    // x runs from 1 to 5, so 104 at index 3 lands at (4,0,2). LayoutType 11
                    // reappears on that product's BaseTag.
                    list.Add(new Add_NewProduct_Struct { productId = ids[i], spaceName = 9, channel = 0, pos = new Vector3(i + 1, 0, 2), rot = Vector3.zero, LayoutType = 11 });
                }
                bool done = false;
                // The panel's completion callback sets done, and the wait below stops on it.
                LoadingPanel.Me.on_complete_callback += () => done = true;
                LoadingPanel.Me.AskToAdd_NewProduct(list);
                UnityEngine.UI.Text percent = LoadingPanel.Me.percent;
                HashSet<string> shown = new HashSet<string>();
                // Each poll records the current percent text. The result of Add does not matter
                // because the || done branch decides, so the expression only samples the text
                // every frame until completion.
                w.Until(() => shown.Add(percent.text) && done || done, "all five products");
                // Two of five products is 2/5 = 40%, so the test expects at least that
                // intermediate step to have been shown.
                Assert.Contains("40", shown);

                Assert.Equal(5, World.Manager.AskToGet_ProductsCount());
                TbProduct_Rep_Obj table = World.Product("104");
                Assert.Equal(new Vector3(4, 0, 2), table.P_MainAssetObject.transform.position);
                // Batch-added models are expected on the Entity layer and tagged with id, layout
                // type and the category name from bundle data. Each also gets an IOClod component
                // and an EntityTapMe on its body child.
                Assert.Equal(LayerMask.NameToLayer("Entity"), table.P_MainAssetObject.layer);
                BaseTag tag = table.P_MainAssetObject.GetComponent<BaseTag>();
                Assert.Equal("104", tag.ID);
                Assert.Equal(11, tag.LayoutType);
                Assert.Equal("Coffee tables", tag.catName);
                Assert.NotNull(table.P_MainAssetObject.GetComponent<IOClod>());
                Assert.NotNull(table.P_MainAssetObject.transform.Find("body").GetComponent<EntityTapMe>());
            }
        }

        [Fact]
        public void C19_ClonesAreSpacedOutMisplacedOnesGoToTheFloorAndDestroysAreDelayed()
        {
            using (World w = new World())
            {
                // A unit cube centred at y -1 has its top face at y -0.5; it sits on the Floor
                // layer for the misplaced clone to land on.
                GameObject floor = GameObject.CreatePrimitive(PrimitiveType.Cube);
                floor.transform.position = new Vector3(0, -1, 0);
                floor.layer = LayerMask.NameToLayer("Floor");
                UtilParam.Me.onFloorHigh = new Vector3(0, 0.5f, 0);
                List<string> alerts = new List<string>();
                // Strings sent through the global alert event are collected here; exactly one is
                // expected, for the NaN position.
                UtilGlobalEvent.Me.RegisterEvent((int)UtilGlobalEvent.EventType.AlertShow, o => alerts.Add((string)o));
                GameObject prefab = new GameObject("Chair");
                List<GameObject> made = new List<GameObject>();
                List<float> times = new List<float>();
                System.Action<GameObject> back = go => { made.Add(go); times.Add(Time.realtimeSinceStartup); };

                // Two clones are requested back to back. The callback stamps each with real time
                // so the spacing between them can be checked.
                World.Manager.InstantiateObject(prefab, new Vector3(1, 2, 3), Quaternion.identity, new Vector3(2, 2, 2), back);
                // A NaN coordinate makes the position invalid. The test expects this clone at
                // (0,-0.5,0), the top of the floor cube, plus one alert.
                World.Manager.InstantiateObject(prefab, new Vector3(float.NaN, 0, 0), Quaternion.identity, Vector3.one, back);
                w.Until(() => made.Count == 2, "two clones");
                Assert.Equal(new Vector3(1, 2, 3), made[0].transform.position);
                Assert.Equal(new Vector3(2, 2, 2), made[0].transform.localScale);
                // The second clone must arrive at least 0.1 s of real time after the first.
                Assert.True(times[1] - times[0] >= 0.1f);
                Assert.Equal(new Vector3(0, -0.5f, 0), made[1].transform.position);
                Assert.Single(alerts);

                // The quick destroy is gone after one frame, while the object passed to the
                // ordinary destroy still exists then and disappears only later.
                World.Manager.AskToDestroyObjQuick(made[1]);
                World.Manager.AskToDestroyObj(made[0]);
                w.Host.Frames(1);
                Assert.True(made[1] == null);
                Assert.False(made[0] == null);
                w.Until(() => made[0] == null, "the delayed destroy");

                // CompleteRenderMaterialShader sets shadow casting on the prefab's renderer, and
                // the shared material's shader is expected to stay Standard.
                Material m = new Material(Shader.Find("Standard"));
                prefab.AddComponent<MeshRenderer>().sharedMaterial = m;
                UtilToolFunction.CompleteRenderMaterialShader(prefab, "Chair", UnityEngine.Rendering.ShadowCastingMode.Off, false);
                Assert.Equal(UnityEngine.Rendering.ShadowCastingMode.Off, prefab.GetComponent<MeshRenderer>().shadowCastingMode);
                Assert.Equal("Standard", m.shader.name);
            }
        }
    }
}
