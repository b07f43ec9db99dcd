/*
 * LoadTarget takes one dependency target and its bundle data, downloads that bundle and applies
 * the bundle's main asset to the given GameObject at that target. The download starts at once if
 * the bundle's file URL is already filled in, otherwise when the bundle data raises its set event.
 * The coroutine runs on the TbAssetsManager singleton. WaitforChannelLoad is a yield instruction
 * that asks the manager to download and load the products in channel 0. It holds a coroutine until
 * a channel-finished event fires, or ends at once if the request is refused.
 */
using System.Collections.Generic;
using Oblavel;
using Oblavel.AssetBundleManager;
using UnityEngine;

// ReSharper disable once CheckNamespace

// 主要用于在背景贴图或家具贴图下载后的后续处理(例如向家具贴图发送脚本的Shader对应的材质球并指定贴图)

public class LoadTarget
{
    private KeyValuePair<TbAssetBundle_Depend_Target, TbAssetBundle_Data_Obj> pair;
    private GameObject mainGameObject;
    public LoadTarget(bool downloadOnly, KeyValuePair<TbAssetBundle_Depend_Target, TbAssetBundle_Data_Obj> pair, GameObject mainGameObject)
    {
        this.pair = pair;
        var depTarg = pair.Key;
        var depBund = pair.Value;
        this.mainGameObject = mainGameObject;
        // An empty URL means the bundle data is not filled in yet, so loading waits for its set
        // event.
        if (string.IsNullOrEmpty(depBund.P_File_URL))
        {
            depBund._on_TTbAssetBundle_Data_Obj_Set += onSet;
        }
        else
            TbAssetsManager.Singleton.StartCoroutine(LoadDependBundle(false, depBund, depTarg, mainGameObject));
    }
    private void onSet(TbAssetBundle_Data_Obj msg)
    {
        var b = pair.Value;
        var t = pair.Key;
        TbAssetsManager.Singleton.StartCoroutine(LoadDependBundle(false, b, t, mainGameObject));
        // The handler removes itself, so this instance starts the coroutine at most once from the
        // event.
        b._on_TTbAssetBundle_Data_Obj_Set -= onSet;
    }
    private System.Collections.IEnumerator LoadDependBundle(bool downloadOnly, TbAssetBundle_Data_Obj depBund, TbAssetBundle_Depend_Target depTarg, GameObject _mainAssetObject)
    {
        float waitingStart = Time.realtimeSinceStartup;
        bool canWait = true;
        // If the URL is still empty when the coroutine runs, it ends without loading anything.
        if (string.IsNullOrEmpty(depBund.P_File_URL))
        {
            yield break;
        }
        var _wLoad = TbUtils.DownLoadAssetBundle(depBund);
        float progress = 0;
        bool isDone = false;
        while (!isDone)
        {
            if (CheckIfStop())
                yield break;
            // A null request counts as not done, so the loop ends only when the request reports
            // done or CheckIfStop returns true.
            isDone = (null == _wLoad ? false : _wLoad.isDone);
            yield return null;
        }
        if (null != _wLoad)
        {
            if (null != _wLoad.error)
            {
                Debug.LogWarning(depBund.P_File_URL + " IDownloadAndLoadAssetBundle Error : " + _wLoad.error);
            }
            else if (!downloadOnly)
            {
                AssetBundle _assBund = _wLoad.assetBundle;
                TbAssetBundleRecord assBundRecord = new TbAssetBundleRecord(_assBund, depBund.P_File_URL);
                // The count goes up before the main asset is taken from the bundle. It goes down
                // afterwards through whatever record the manager holds for the URL.
                assBundRecord.RefCount_Up();
                TbAssetsManager.Singleton.AssetBundleRecords_Add(depBund.P_File_URL, ref assBundRecord);
                Object tmpAssHolder = WWWHelp.Instance.GetMainAssetsFromBundle(_assBund);
                if (TbAssetsManager.Singleton.AssetBundleRecords_IsContained(depBund.P_File_URL))
                    TbAssetsManager.Singleton.AssetBundleRecords_Get(depBund.P_File_URL).RefCount_Down();

                // The main asset is cast by the bundle's declared type. Other types are loaded but
                // applied to nothing.
                if (depBund.P_Obj_Type == AssetType.MaterialObj)
                    TbAmConstantData.TransformSetMaterial(_mainAssetObject, depTarg, (Material)tmpAssHolder, true);
                else if (depBund.P_Obj_Type == AssetType.Texture2DObj)
                    TbAmConstantData.TransformSetTexture(_mainAssetObject, depTarg, (Texture2D)tmpAssHolder, true);
            }
        }
        if (null != _wLoad)
            _wLoad.Dispose();
        // The GameObject reference is dropped so it is not held once the coroutine finishes.
        mainGameObject = null;
    }

    private bool CheckIfStop()
    {
        return false;
    }

}
public class WaitforChannelLoad : CustomYieldInstruction
{
    private bool keep = true;
    public WaitforChannelLoad()
    {
        var _intoLoading = TbAssetsManager.Singleton.AskTo_DownloadAndLoad_Products_InChannel(0);
        if (!_intoLoading)
            keep = false;
        else
            TbDesignSet_SceneData_Obj._on_DesignSet_Load_AllProducts_InChannel_Finished += onDesignSetLoadAllProductsInChannelFinished;
    }
    public override bool keepWaiting
    {
        get
        {
            return keep;
        }
    }

    /// <summary>
    /// Any design set or channel finishing ends the wait. The handler unsubscribes first, so it
    /// runs once.
    /// </summary>
    private void onDesignSetLoadAllProductsInChannelFinished(TbDesignSet_SceneData_Obj whichdesignsetdataobj, int currentchannel, TbProduct_Rep_Obj[] failedtoloads)
    {
        TbDesignSet_SceneData_Obj._on_DesignSet_Load_AllProducts_InChannel_Finished -= onDesignSetLoadAllProductsInChannelFinished;
        keep = false;
    }
}
