using System.Collections.Generic;
using Oblavel;
using Oblavel.AssetBundleManager;
using UnityEngine;

// ReSharper disable once CheckNamespace
public class TbMaterial_Or_Texture_Rep_Obj : Tb_Rep_Base
{
    /// <summary>
    /// Occurs when on material or texture rep object prepare data failed.
    /// 用于通知数据准备失败
    /// </summary>
    public static event On_TbMat_Or_Tex_Rep_Obj_PrepareData_Failed _on_TbMat_Or_Tex_Rep_Obj_PrepareData_Failed;
    /// <summary>
    /// Occurs when material or texture rep object data not ready warning.
    /// 用于外部将未准备好数据就 尝试 下载或者加载所用到的资源的过程进行日志输出
    /// </summary>
    public static event On_TbMat_Or_Tex_Rep_Obj_Data_NotReady_Warning _on_TbMat_Or_Tex_Rep_Obj_Data_NotReady_Warning;
    /// <summary>
    /// Occurs when on material or texture load asset pre load.
    /// 当将要为加载而准备之前
    /// </summary>
    public static event On_TbMat_Or_Tex_Rep_Obj_LoadAsset_PreLoad _on_TbMat_Or_Tex_Rep_Obj_LoadAsset_PreLoad;
    /// <summary>
    /// Occurs when on material or texture load asset complete.
    /// 当资源加载完成
    /// </summary>
    public static event On_TbMat_Or_Tex_Rep_Obj_LoadAsset_Completed _on_TbMat_Or_Tex_Rep_Obj_LoadAsset_Completed;
    /// <summary>
    /// Occurs when on material or texture need stop while load in progress.
    /// </summary>
    public static event On_TbMat_Or_Tex_Rep_Obj_NeedStop_While_LoadInProgress _on_TbMat_Or_Tex_Rep_Obj_NeedStop_While_LoadInProgress;
    /// <summary>
    /// Occurs when on material or texture download progress changed.
    /// 
    /// this three events are used for material or texture ab bundles downlaod
    /// they execute functions by sequence.
    /// 
    /// 这三个事件是用于贴图的下载或下载+加载过程，他们按照顺序来进行函数的执行
    /// </summary>
    public static event On_TbMat_Or_Tex_Rep_Obj_DownloadProgress_Changed _on_TbMat_Or_Tex_Rep_Obj_DownloadProgress_Changed;
    /// <summary>
    /// Occurs when on material or texture downloaded.
    /// </summary>
    public static event On_TbMat_Or_Tex_Rep_Obj_Downloaded _on_TbMat_Or_Tex_Rep_Obj_Downloaded;
    /// <summary>
    /// Occurs when on material or texture download failed.
    ///
    /// this three events are used for material or texture ab bundles downlaod
    /// they execute functions by sequence.
    /// 
    /// 这三个事件是用于贴图的下载或下载+加载过程，他们按照顺序来进行函数的执行
    /// </summary>
    public static event On_TbMat_Or_Tex_Rep_Obj_Download_Failed _on_TbMat_Or_Tex_Rep_Obj_Download_Failed;

    /// <summary>
    /// The main asset, which in this case is a Material or Texture2D.
    /// 墙纸或地板贴图所对应的mainAsset
    /// </summary>
    private UnityEngine.Object _mainAsset;

    /// <summary>
    /// Get the main asset of this instance, which is possibly null.
    /// </summary>
    /// <value>The main asset.</value>
    public UnityEngine.Object P_MainAsset { get { return _mainAsset; } }
    /// <summary>
    /// Gets the type of the asset.
    /// </summary>
    /// <value>The type of the asset.</value>
    public AssetType P_AssetType { get { return _abDataObj.P_Obj_Type; } }

    /// <summary>
    /// Gets a value indicating whether [load asset when data ready], to say this: once the Requeset return valuable data, it will invoke the download and load action. if it is false, user-controlled use of the download and load or just load action is needed.
    /// </summary>
    /// <value><c>true</c> if [load asset when data ready]; otherwise, <c>false</c>.</value>
    public bool P_LoadAssetWhenDataReady { get; private set; }

    /// <summary>
    /// Dics the contain_ target_to_ ab data obj_ cur used bunds. this can be considered as a member test function.
    /// </summary>
    /// <returns><c>true</c>, if contain_ target_to_ ab data obj_ cur used bunds was dic-ed, <c>false</c> otherwise.</returns>
    /// <param name="depTargetGrp">Dep target GRP.</param>
    public bool DicContain_Target_to_AbDataObj_CurUsedBunds(TbAssetBundle_Depend_Targets_Group depTargetGrp)
    {
        // The dictionary is null until dependencies are prepared, and again after a reload or
        // closing. An empty one answers false without a lookup.
        if (null == _dic_Target_to_AbDataObj_CurUsedBunds || 1 > _dic_Target_to_AbDataObj_CurUsedBunds.Count)
            return false;
        return _dic_Target_to_AbDataObj_CurUsedBunds.ContainsKey(depTargetGrp);
    }
    /// <summary>
    /// Gets the assign info.
    /// </summary>
    /// <value>The assign info.</value>
    public TbAssignInfo_Base AssignInfo { get; private set; }

    private bool _loadDataInProg, _loadAssetInProg, _isAssetLoaded, _getIntoWaitForBundleFreeUp, _shouldStopLoading;
    private Dictionary<TbAssetBundle_Depend_Targets_Group, TbAssetBundle_Data_Obj> _dic_Target_to_AbDataObj_CurUsedBunds;

    private readonly string[] _usedBundIdInput;

    private AssetBundle _assBund;
    /// <summary>
    /// Initializes a new instance of the <see cref="TbMaterial_Or_Texture_Rep_Obj"/> class. This instance is to store the basic information of Material or Texture requested from Oblavel server, and it could be used to download or load the wallpaper or flooring sprite.
    /// </summary>
    /// <param name="pId">P identifier.</param>
    /// <param name="loadAssetWhenDataReady">If set to <c>true</c> load the asset when data ready. the option is used to reuse the asset or to reload the asset manually.</param>
    /// <param name="usedBundId">Used bund identifier.</param>
    /// <param name="assignInfo">Assign info.</param>
    public TbMaterial_Or_Texture_Rep_Obj(string pId, bool loadAssetWhenDataReady = true, string[] usedBundId = null, TbAssignInfo_Base assignInfo = null, bool isDownloadOnlyFromInit = false):base(pId, isDownloadOnlyFromInit)
    {
        // _loadDataInProg is true until the server reply arrives, which blocks Reload_RepData
        // meanwhile.
        _shouldStopLoading = _getIntoWaitForBundleFreeUp = _loadAssetInProg=_isAssetLoaded = false;
        P_LoadAssetWhenDataReady = loadAssetWhenDataReady;
        _mainAsset = null;
        _wLoad = null;
        _usedBundIdInput = usedBundId;
        _dic_Target_to_AbDataObj_CurUsedBunds = null;
        AssignInfo = assignInfo;
        _loadDataInProg = true;
        // The request is sent only after every field is set, so a reply handled during this call
        // sees a fully set up object.
        TbServerBridge.Singleton.Tb_Get_AB_Detail_MaterialOrTexture(pId, this);
    }
    /// <summary>
    /// Initializes a new instance of the <see cref="TbMaterial_Or_Texture_Rep_Obj"/> class. This instance is to store the basic information of Material or Texture requested from Oblavel server, and it could be used to download or load the wallpaper or flooring sprite. The constructor bypasses requesting the information from Oblavel server.
    /// </summary>
    /// <param name="abDataObj">Ab data obj.</param>
    /// <param name="loadAssetWhenDataReady">If set to <c>true</c> load asset when data ready. the option is used to reuse the asset or to reload the asset manually.</param>
    /// <param name="usedBundId">Used bund identifier.</param>
    /// <param name="assignInfo">Assign info.</param>
    public TbMaterial_Or_Texture_Rep_Obj(TbAssetBundle_Data_Obj abDataObj, bool loadAssetWhenDataReady = true, string[] usedBundId = null, TbAssignInfo_Base assignInfo = null, bool isDownloadOnlyFromInit = false):base(abDataObj.P_ID,isDownloadOnlyFromInit)
    {
        // This constructor has the data already, so no request is sent. The load starts at once,
        // whatever loadAssetWhenDataReady says.
        _loadDataInProg = _shouldStopLoading = _getIntoWaitForBundleFreeUp = _loadAssetInProg = _isAssetLoaded = false;
        P_LoadAssetWhenDataReady = loadAssetWhenDataReady;
        _mainAsset = null;
        _wLoad = null;
        _usedBundIdInput = usedBundId;
        _dic_Target_to_AbDataObj_CurUsedBunds = null;
        AssignInfo = assignInfo;
        _abDataObj = abDataObj;
        SingleLoad();
    }

    ~TbMaterial_Or_Texture_Rep_Obj()
    {
        // Closing runs first; the release afterwards acts only if a load had completed.
        DoGeneralClosing();
        Release_MainAsset();
    }
    protected override void SingleLoad()
    {
        // Set before the base load starts, so Download_And_LoadAsset rejects a second load while
        // this one runs.
        _loadAssetInProg = true;
        base.SingleLoad();
    }

    private void SetTextureOrMaterial(Texture2D texture)
    {
        // Downloaded is raised before the texture is stored, so handlers still see the previous
        // P_MainAsset.
        if (_on_TbMat_Or_Tex_Rep_Obj_Downloaded != null)
            _on_TbMat_Or_Tex_Rep_Obj_Downloaded(this);

        _mainAsset = (Texture2D)texture;
        if (_mainAsset != null)
        {
            _isAssetLoaded = true;
        }
    }



    /// <summary>
    /// Shuts down completely the Rep_obj. This can be called by user before destroying the whole Material texture related client objects.
    /// 释放资源，需要外部调用
    /// </summary>
    public void ShutDown_RepObj_Completely()
    {
        // Stopping or unloading comes first, then closing detaches the server event and disposes
        // the download handle.
        Stop_Download_Or_Unload_Assets();
        DoGeneralClosing();
    }

    /// <summary>
    /// Stop_s the download or unload assets. called by user when some very confident decisions (such as load terminated or unload this instance)
    /// if it is downloading status, it will get into the stoping downloading process, always by set a boolean values to 
    /// indicate that the service must stop in the middle of many functions(usually embedded in if...else) during the class.
    /// if it is loaded successfully, this should call Release_MainAsset to release resources significantly.
    /// 负责结束对象生命周期
    /// </summary>
    public void Stop_Download_Or_Unload_Assets()
    {
        // A running load is only flagged to stop; a loaded asset is released; in any other state
        // nothing happens.
        if (_loadAssetInProg)
            Download_And_LoadAsset_MakeStop();
        else if (_isAssetLoaded)
            Release_MainAsset();//单片引用减1，自动销毁
    }

    /// <summary>
    /// 将主引用释放，若已没有任何单片引用指向资源，这些资源会自动被销毁
    /// Releases the main asset.
    /// </summary>
    public void Release_MainAsset()
    {
        // Only a completed load can be released; a load in progress is not touched here.
        if (!_isAssetLoaded)
            return;//没有加载过或正在加载中是不允许的

        _mainAsset = null;
        _isAssetLoaded = false;
        _wLoad = null;
        // Unity frees assets that nothing references any more, so the main asset reference is
        // dropped first.
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// 向服务器发起AB包下载请求，可以下载后仅保存Bundle重复只下载，或者保存Bundle又要Load出来资源，比如Texture，Material，Mesh，TextAsset等
    /// Download_s and load asset.
    /// </summary>
    public override void Download_And_LoadAsset(bool downloadOnly = false)
    {
        // Without server data there is nothing to download; only the warning event is raised.
        if (!_isDataReady)
        {
            if (_on_TbMat_Or_Tex_Rep_Obj_Data_NotReady_Warning != null)
                _on_TbMat_Or_Tex_Rep_Obj_Data_NotReady_Warning(this);
            return;
        }
        // A second call while the asset is loaded or loading is ignored.
        if (_isAssetLoaded)
            return;
        if (_loadAssetInProg)
            return;
        SingleLoad();

    }

    public override void onDone(WWW2 www)
    {
        // The field is captured first because the stop path inside SetTextureOrMaterial sets
        // _wLoad to null, and the handlers below must still be detached from this handle.
        WWW2 wLoad = _wLoad;
        SetTextureOrMaterial();
        // Cleared before Completed is raised so handlers can start a new load. isLoaded is false
        // when the asset was null or a stop request released it.
        _loadAssetInProg = false;
        if (_on_TbMat_Or_Tex_Rep_Obj_LoadAsset_Completed != null)
            _on_TbMat_Or_Tex_Rep_Obj_LoadAsset_Completed(this, false, _isAssetLoaded);
        if (null == wLoad)
            return;
        // All handlers are detached so the finished handle cannot call back into this instance
        // again.
        wLoad._OnStart -= onStart;
        wLoad._OnProgress -= onProgress;
        wLoad._OnError -= onError;
        wLoad._OnRetry -= onRetry;
        wLoad._OnTimeout -= onTimeout;
        wLoad._OnDone -= onDone;
        
    }

    private void SetTextureOrMaterial()
    {
        if (_on_TbMat_Or_Tex_Rep_Obj_Downloaded != null)
            _on_TbMat_Or_Tex_Rep_Obj_Downloaded(this);

        if (null == _wLoad)
        {
            Debug.LogError("套入墙纸/或地板出错！忽略..");
            return;
        }
        _assBund = _wLoad.assetBundle;
        
        TbAssetBundleRecord assBundRecord = new TbAssetBundleRecord(_assBund, _abDataObj.P_File_URL);
        assBundRecord.RefCount_Up();
        TbAssetsManager.Singleton.AssetBundleRecords_Add(_abDataObj.P_File_URL, ref assBundRecord);
        if (null == _assBund)
        {
            Debug.LogError("339 _assBund=null");
            return;
        }
        _mainAsset = WWWHelp.Instance.GetMainAssetsFromBundle(_assBund);
        // The count raised above is lowered again once the main asset has been taken from the
        // bundle.
        if(TbAssetsManager.Singleton.AssetBundleRecords_IsContained(_abDataObj.P_File_URL))
            TbAssetsManager.Singleton.AssetBundleRecords_Get(_abDataObj.P_File_URL).RefCount_Down();
        if (_mainAsset != null)
        {
            _isAssetLoaded = true;
            // A stop request made during a download is acted on only here, once the asset has
            // arrived: it is released at once and the method returns.
            if (_shouldStopLoading)
            {//加载过程，如果中途可以自由结束，可以在这处理
                _shouldStopLoading = false;
                Release_MainAsset();
                if (_wLoad != null)
                {
                    _wLoad.Dispose();
                    _wLoad = null;
                }
                _loadAssetInProg = false;
                return;
            }
        }
        // On the normal path the handle is disposed but the field keeps its reference, which
        // onDone has already captured.
        if (null != _wLoad)
            _wLoad.Dispose();
    }

    public override void onTimeout(WWW2 www)
    {
        
    }

    public override void onRetry(WWW2 www)
    {
        
    }

    public override void onError(WWW2 www, string error)
    {
        // Clearing the flag lets Download_And_LoadAsset start another attempt after a failure.
        _loadAssetInProg = false;
        if (_on_TbMat_Or_Tex_Rep_Obj_Download_Failed != null)
            _on_TbMat_Or_Tex_Rep_Obj_Download_Failed(this, _abDataObj, false);
    }

    public override void onProgress(WWW2 www, float progress)
    {
        if (_on_TbMat_Or_Tex_Rep_Obj_DownloadProgress_Changed != null)
            _on_TbMat_Or_Tex_Rep_Obj_DownloadProgress_Changed(this, _abDataObj.P_AB_Name, progress);
    }

    public override void onStart(WWW2 www)
    {
        if (_on_TbMat_Or_Tex_Rep_Obj_LoadAsset_PreLoad != null)
            _on_TbMat_Or_Tex_Rep_Obj_LoadAsset_PreLoad(this, false);
    }

    /// <summary>
    /// [RUNTIME]
    /// </summary>
    public void Download_And_LoadAsset_MakeStop()
    {
        // Has effect only during a load; repeated calls keep the single flag set.
        if (!_loadAssetInProg)
            return;
        if (_shouldStopLoading)
            return;
        _shouldStopLoading = true;
    }

    /// <summary>
    /// Reloads the rep data.
    /// </summary>
    public override void Reload_RepData()
    {
        // Only one data request may be pending per instance.
        if (_loadDataInProg)
            return;//一个实例不能同时进行Reload_RepData 多次
        Release_MainAsset();//释放内存
        base.Reload_RepData();
        // The dependency map describes the old data, so it is dropped and rebuilt when the new
        // data is prepared.
        if (null != _dic_Target_to_AbDataObj_CurUsedBunds)
        {
            _dic_Target_to_AbDataObj_CurUsedBunds.Clear();
            _dic_Target_to_AbDataObj_CurUsedBunds = null;//释放内存
        }
        _loadDataInProg = true;
        TbServerBridge.Singleton.Tb_Get_AB_Detail_MaterialOrTexture(P_ID, this);//发送请求
    }

    protected override void RegisterEventExtra()
    {
        base.RegisterEventExtra();
        TbServerBridge._onGet_AB_Detail_MaterialOrTexture += onGetAbDetailMaterialOrTexture;
    }

    protected override void Un_RegisterEventExtra()
    {
        base.Un_RegisterEventExtra();
        TbServerBridge._onGet_AB_Detail_MaterialOrTexture -= onGetAbDetailMaterialOrTexture;
    }

    /// <summary>
    /// 准备依赖对象
    /// </summary>
    protected override void PrepareDependObj()
    {
        // With no dependencies the dictionary stays null, and
        // DicContain_Target_to_AbDataObj_CurUsedBunds then returns false.
        if (null == _abDataObj.P_Depend_Objs || 0 == _abDataObj.P_Depend_Objs.Length)
            return;//无依赖不用算了
        _dic_Target_to_AbDataObj_CurUsedBunds = new Dictionary<TbAssetBundle_Depend_Targets_Group, TbAssetBundle_Data_Obj>();
        //按目标分类储存当前使用的AB包的AB_Data_Obj
        if (null != _usedBundIdInput && _usedBundIdInput.Length > 0)
        {//贴图不一定都是服务器上所生成的AB包，可能是用户App自定义资源目录中的
            //分类次数由当前对象的依赖对象数决定
            for (int i = 0; i < _abDataObj.P_Depend_Objs.Length; i++)
            {
                TbAssetBundle_Data_Obj[] arr_bundAtGroup = _abDataObj.P_Depend_Objs[i].P_AssetBundleDataGroup_Obj.P_AllBundleDatas;
                bool found = false;
                for (int i_bund = 0; i_bund < arr_bundAtGroup.Length; i_bund++)
                {
                    if (found)
                        break;
                    for (int i_usedBund = 0; i_usedBund < _usedBundIdInput.Length; i_usedBund++)
                    {
                        if (_usedBundIdInput[i_usedBund] != arr_bundAtGroup[i_bund].P_ID)
                            continue;
                        found = true;
                        //找到使用目标,
                        //键是依赖对象的目标组
                        //分类完成
                        _dic_Target_to_AbDataObj_CurUsedBunds.Add(_abDataObj.P_Depend_Objs[i].P_TargetGroup_Obj, arr_bundAtGroup[i_bund]);
                        break;
                    }
                }
            }
        }
        else
        {//用于典型应用中
            //分类次数由当前对象的依赖对象数决定
            for (int i = 0; i < _abDataObj.P_Depend_Objs.Length; i++)
            {
                //use the first one
                _dic_Target_to_AbDataObj_CurUsedBunds.Add(_abDataObj.P_Depend_Objs[i].P_TargetGroup_Obj, _abDataObj.P_Depend_Objs[i].P_AssetBundleDataGroup_Obj.P_AllBundleDatas[0]);
            }
        }
        //have assign the _dic_Target_to_AbDataObj_CurUsedBunds
    }
    /// <summary> 
    /// Dos the general closing.call when work is failed or done.
    /// </summary>
    public override void DoGeneralClosing()
    {
        base.DoGeneralClosing();
        // Detaching the server event means a late reply is no longer handled by this instance.
        Un_RegisterEventExtra();
        if (null != _dic_Target_to_AbDataObj_CurUsedBunds)
        {
            _dic_Target_to_AbDataObj_CurUsedBunds.Clear();
            _dic_Target_to_AbDataObj_CurUsedBunds = null;
        }
        if (null != _wLoad)
        {
            _wLoad.Dispose();
            _wLoad = null;
        }
        if (null != _assBund)
        {
            _assBund = null;
        }

        AssignInfo = null;
    }

    private void onGetAbDetailMaterialOrTexture(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbAssetBundle_Data_Obj abDataObj, object callFromWhich)
    {
        // The reply event is static and shared by every instance, so only the reply carrying this
        // object as its requester is handled.
        if (callFromWhich != (object)this/**<请求来自自己的话*/)
            return;
        // Cleared before the result is checked, so a failed request still allows Reload_RepData to
        // run again.
        _loadDataInProg = false;
        if (reqState == RequestState.Succeed && err == TbAbsoluteData.ErrType.noErr) 
        {//数据准备完成
            SetAndPrepareData(abDataObj);
            return;
        }
        if (_on_TbMat_Or_Tex_Rep_Obj_PrepareData_Failed != null)
            _on_TbMat_Or_Tex_Rep_Obj_PrepareData_Failed(this);
    }

    protected override void onRepObjDataReady(Tb_Rep_Base whichRepObj)
    {
        // Every instance receives the ready notification, so only the one for this object
        // continues.
        if ((object)whichRepObj != (object)this)
            return;
        // When the flag is false, the caller must start the download or load itself.
        if (!P_LoadAssetWhenDataReady)
            return;//数据准备完成，并需要开始下载或下载加载时
        Download_And_LoadAsset(_isDownloadOnlyFromInit);
    }

    /// <summary>
    /// 当数据未准备却进行了加载或下载时
    /// </summary>
    public delegate void On_TbMat_Or_Tex_Rep_Obj_Data_NotReady_Warning(TbMaterial_Or_Texture_Rep_Obj whichObj);
    /// <summary>
    /// download 或download+load过程资源的下载进度改变
    /// </summary>
    public delegate void On_TbMat_Or_Tex_Rep_Obj_DownloadProgress_Changed(TbMaterial_Or_Texture_Rep_Obj whichObj, string downloadingWhat, float prog0To1);
    /// <summary>
    /// download 或download+load过程资源的下载失败
    /// </summary>
    public delegate void On_TbMat_Or_Tex_Rep_Obj_Download_Failed(TbMaterial_Or_Texture_Rep_Obj whichObj, TbAssetBundle_Data_Obj whichAssetDataObj, bool wasDownloadOnly);
    /// <summary>
    /// download 或download+load过程资源的下载完成
    /// </summary>
    public delegate void On_TbMat_Or_Tex_Rep_Obj_Downloaded(TbMaterial_Or_Texture_Rep_Obj whichObj);
    /// <summary>
    /// download 或download+load过程资源的下载加载完成
    /// <param name="whichObj">本实例</param>
    /// <param name="wasDownloadOnly">提示是否是DownloadOnly</param>
    /// <param name="isLoaded">如果这个值是False,  提示资源未加载成功</param>
    /// </summary>
    public delegate void On_TbMat_Or_Tex_Rep_Obj_LoadAsset_Completed(TbMaterial_Or_Texture_Rep_Obj whichObj, bool wasDownloadOnly, bool isLoaded);
    /// <summary>
    /// download 或download+load过程资源的下载将要加载
    /// </summary>
    public delegate void On_TbMat_Or_Tex_Rep_Obj_LoadAsset_PreLoad(TbMaterial_Or_Texture_Rep_Obj whichObj, bool wasDownloadOnly);
    /// <summary>
    /// download 或download+load过程资源的下载途中，需要终止
    /// </summary>
    public delegate void On_TbMat_Or_Tex_Rep_Obj_NeedStop_While_LoadInProgress(TbMaterial_Or_Texture_Rep_Obj whichObj);
    /// <summary>
    /// Oblavel 服务器端 -> TbMaterialOrTexture 请求失败或出错时， 就调用 该委托事件
    /// </summary>
    public delegate void On_TbMat_Or_Tex_Rep_Obj_PrepareData_Failed(TbMaterial_Or_Texture_Rep_Obj whichObj);

}
