/*
 * Drives the load paths into their failure branches and checks what the user sees and what is
 * retried. Most tests subscribe to static events of TbServerBridge or the rep objects to count
 * requests or flag a failure. They then load an id the server has no data for, or stop the server
 * mid-load, and advance frames until the event has fired. Tip reads the loading panel's error
 * text, which several tests compare with an exact string. Where a retry takes time to come round,
 * the tests pump 60 frames and sleep 20 ms per round, with a cap on rounds so that a missing retry
 * ends in a failed assertion instead of a hang.
 */
using System.Collections.Generic;
using System.Threading;
using Oblavel;
using Oblavel.AssetBundleManager;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Assets
{
    // C10 and the error paths: a house the server does not know, a bundle that fails to download, a product id the server
    // does not know, stopping during a load.
    public class FailureTests
    {
        /// <summary>
        /// Looked up again on every read rather than kept, so it always finds the panel of the
        /// World that is live.
        /// </summary>
        static Text Tip
        {
            get { return GameObject.Find("UIRoot/UICamera/LoadingPanel/TipErrorMsg/Detail").GetComponent<Text>(); }
        }

        [Fact]
        public void C10_HouseDataIsRetriedThenTheUserCanRetryOrCancel()
        {
            using (World w = new World())
            {
                int requests = 0;
                // Counts each house-data response, and the retry checks below are measured against
                // this count.
                TbServerBridge._onGet_AB_Detail_HouseEmptyScene_Json += (s, e, m, json, from) => requests++;
                bool usedUp = false;
                TbDesignSet_SceneData_Obj._on_DesignSet_Prepare_EmptyScene_RepData_UsedUpAllAutoRetry += (d, house) => usedUp = true;

                TbServerBridge.Singleton.TbCommand_To_Load_Scene("999", Start3DSceneOption.Start_EmptyScene, EditOption.CanEdit, 0, false);
                w.Until(() => requests == 1, "the first house request");
                // One frame after the first failed request is enough for the tip to show the
                // failure with the house id.
                w.Host.Frames(1);
                Assert.Equal("_on_TbEmptyScene_Rep_Obj_PrepareData_Failed(999)", Tip.text);
                // At most 200 rounds of 60 frames and 20 ms, about 4 s of sleep in all, stopping
                // as soon as the automatic retries are used up.
                for (int i = 0; i < 200 && !usedUp; i++)
                {
                    w.Host.Frames(60);
                    Thread.Sleep(20);
                }
                Assert.True(usedUp);
                // The first request plus one per automatic retry; afterwards the tip is expected
                // to show the same failure.
                Assert.Equal(1 + TbAmConstantData.MaxReloadTry, requests);
                Assert.Equal("_on_TbEmptyScene_Rep_Obj_PrepareData_Failed(999)", Tip.text);

                // RebuildResource is the user's retry and must send exactly one request beyond the
                // automatic ones.
                LoadingPanel.Me.RebuildResource();
                w.Until(() => requests == 2 + TbAmConstantData.MaxReloadTry, "the retried request");

                // Cancelling must close the scene (P_IsInit false) and hide the Download part of
                // the panel.
                LoadingPanel.Me.CancelDownLoad();
                w.Until(() => !World.DesignSet.P_IsInit, "the scene closed");
                Assert.False(LoadingPanel.Me.transform.Find("Download").gameObject.activeSelf);
            }
        }

        [Fact]
        public void C10_AWorkTheServerDoesNotKnowShowsTheErrorTipAndRetryAsksAgain()
        {
            using (World w = new World())
            {
                int requests = 0;
                TbServerBridge._onGet_DesignWork_3DScene_Data_Json += (s, e, m, r, from, lut) => requests++;
                TbServerBridge.Singleton.TbCommand_To_Load_Scene("999", Start3DSceneOption.Start_DesignSet, EditOption.CanEdit, 0, false);
                // The tip must name the failed work id, and no download part is shown for it.
                w.Until(() => Tip.text == "_on_DesignSet_PrepareData_Failed(999)", "the error tip");
                Assert.False(LoadingPanel.Me.transform.Find("Download").gameObject.activeSelf);

                LoadingPanel.Me.RebuildResource();
                // The count started with the first request, so 2 means the retry sent exactly one
                // more.
                w.Until(() => requests == 2, "the retried request");
            }
        }

        [Fact]
        public void ARequestErrorShowsItsTipOnceThe3DSceneIsIn()
        {
            using (World w = new World())
            {
                UtilToolFunction.JsonRequireError(TbAbsoluteData.ErrType.RequestNotAvailable);
                Text tip = UIManagerController.Me.transform.Find("UI/EffectMessageTip/Text").GetComponent<Text>();
                // The expected tip is the fixed message followed by "Error:" and the name of the
                // error type passed in.
                Assert.Equal("请确保网络畅通，收不到网络事件Error:RequestNotAvailable", tip.text);
            }
        }

        [Fact]
        public void BundleThatFailsToDownloadShowsTheErrorTip()
        {
            using (World w = new World())
            {
                bool failed = false;
                TbEmptyScene_Rep_Obj._on_TbEmptyScene_Rep_Obj_Download_Failed += (house, data, only, www) => failed = true;
                // The server is stopped as soon as the house data has been answered, so the bundle
                // download that follows fails.
                TbServerBridge._onGet_AB_Detail_HouseEmptyScene_Json += (s, e, m, json, from) => w.Host.Server.Stop();

                TbServerBridge.Singleton.TbCommand_To_Load_Scene("501", Start3DSceneOption.Start_EmptyScene, EditOption.CanEdit, 0, false);
                w.Until(() => failed, "the failed house download");
                // Four frames let the panel update before the tip is read; its text carries the
                // house id, the bundle name and a False flag.
                w.Host.Frames(4);
                Assert.Equal("_on_TbEmptyScene_Rep_Obj_Download_Failed(501,house_501,False)", Tip.text);
                Assert.False(World.HouseLoaded);
                // The failure must show only through the event and the tip: no house is loaded and
                // nothing is recorded in w.Errors.
                Assert.Empty(w.Errors);
            }
        }

        [Fact]
        public void ProductIdTheServerDoesNotKnowFailsItsDataAndIsRetried()
        {
            using (World w = new World())
            {
                w.Open("501", Start3DSceneOption.Start_EmptyScene);
                List<string> failed = new List<string>();
                TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_PrepareData_Failed += p => failed.Add(p.P_ID);
                // An unknown product id is added to the open house; its data request must fail and
                // fire the failed event with that id.
                TbProduct_Rep_Obj unknown = World.Manager.AskToAdd_NewProduct("999", 9, 0, new Vector3(1, 0, 1), Vector3.zero, true);
                w.Until(() => failed.Count == 1, "the failed product data");
                Assert.Equal("999", failed[0]);
                Assert.Null(unknown.P_ABData);
                Assert.False(unknown.Pb_IsDataReady);
                // Up to 10 rounds of 60 frames and 20 ms, waiting for a second failure event,
                // which shows that the product data was asked for again.
                for (int i = 0; i < 10 && failed.Count < 2; i++)
                {
                    w.Host.Frames(60);
                    Thread.Sleep(20);
                }
                Assert.Equal(2, failed.Count);
                // After that one retry the retry count must still be below the limit, so retrying
                // has not been exhausted.
                Assert.True(UIManagerController.Me.RetryTimes_PreData < UIManagerController.P_MaxRetryPreData);
            }
        }

        [Fact]
        public void ClosingWhileTheProductsDownloadLeavesNothingBehind()
        {
            using (World w = new World())
            {
                bool loaded = false;
                TbEmptyScene_Rep_Obj._on_TbEmptyScene_Rep_Obj_LoadScene_Completed += (h, d, ok) => loaded = true;
                TbServerBridge.Singleton.TbCommand_To_Load_Scene("31", Start3DSceneOption.Start_DesignSet, EditOption.CanEdit, 0, false);
                // The test waits only for the house, so product downloads may still be running
                // when the stops below are issued.
                w.Until(() => loaded, "the house");
                World.Manager.AskToStop_AllProducts_LoadProcess();
                World.Manager.AskTo_Close_3DScene();
                w.Until(() => !World.DesignSet.P_IsInit, "the scene closed");
                // 60 frames, a 100 ms sleep and 60 more frames give late download results time to
                // arrive after the close; none may bring back a product or the house.
                w.Host.Frames(60);
                Thread.Sleep(100);
                w.Host.Frames(60);
                Assert.Null(GameObject.Find("sofa_oak_2(Clone)"));
                Assert.Null(GameObject.Find("table_round(Clone)"));
                Assert.Null(GameObject.Find("house_501"));
                // Joining the errors into one string and comparing it with "" puts every logged
                // error, one per line, into the failure message.
                Assert.Equal("", string.Join("\n", w.Errors));
                Assert.False(WWWHelp.Instance.isLoading);
            }
        }
    }
}
