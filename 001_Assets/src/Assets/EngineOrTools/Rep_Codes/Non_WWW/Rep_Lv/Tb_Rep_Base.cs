/*
 * Base for a loadable asset-bundle representation: it stores bundle data, marks it ready, computes
 * a load cost from the dependency tree, and runs one download whose callbacks are wired and
 * unwired here. Readiness is broadcast through a static event that every registered instance
 * listens to, so one instance becoming ready notifies all of them, itself included. Subclasses
 * fill dependencies in PrepareDependObj and react to other instances in onRepObjDataReady. The
 * call order is SetAndPrepareData, then PrepareDependObj, then MarkDataReady, which refreshes the
 * cost before raising the event.
 */
using System;
using System.Collections.Generic;
using Oblavel;
using UnityEngine;
using Object = UnityEngine.Object;
public delegate void On_Rep_Obj_DataReady(Tb_Rep_Base whichRepObj);

public class Tb_Rep_Base : IWWWCallBack
{
	protected bool _isDataReady;

	#region AssetsBundle members

	protected TbAssetBundle_Data_Obj _abDataObj;

	private bool _isRegisterEvent;

	protected bool _isDownloadOnlyFromInit;

	#endregion

	protected int _autoLoadRetryLeft;

	protected TbAssetBundle_Depend_Targets_Group[] _allDependTargetsGroups;

	protected Dictionary<TbAssetBundle_Depend_Targets_Group, TbAssetBundle_Data_Obj_Group> _dic_TargetGrp_to_ABDataGroupObj;

	protected WWW2 _wLoad;
	/// <summary>
	/// Static and shared by all instances; each instance subscribes in its constructor and
	/// unsubscribes in DoGeneralClosing.
	/// </summary>
	public static event On_Rep_Obj_DataReady _on_Rep_Obj_DataReady;

	public Tb_Rep_Base(string pId, bool isDownloadOnlyFromInit)
	{
		P_ID = pId;
		_isDownloadOnlyFromInit = isDownloadOnlyFromInit;

		_allDependTargetsGroups = null;
		_dic_TargetGrp_to_ABDataGroupObj = null;

		_isRegisterEvent = false;
		RegisterEvents();

		_isDataReady = false;
	}

	/// <summary>
	/// The finalizer unsubscribes from the static event through DoGeneralClosing, which does
	/// nothing if already unsubscribed.
	/// </summary>
	~Tb_Rep_Base()
	{
		DoGeneralClosing();
	}

	public bool Pb_IsDataReady
	{
		get { return _isDataReady; }
	}

	public bool Pb_HasDependObjs
	{
		get { return _abDataObj.Pb_HasDependancy; }
	}

	public string P_ID { get; protected set; }

	public int P_CostToLoad { get; private set; }

	public TbAssetBundle_Data_Obj P_ABData
	{
		get { return _abDataObj; }
	}

	public int P_AutoReloadTimesLeft
	{
		get { return _autoLoadRetryLeft; }
	}

	public TbAssetBundle_Depend_Targets_Group[] AllDependTargetsGroups
	{
		get { return _allDependTargetsGroups; }
	}

	public Dictionary<TbAssetBundle_Depend_Targets_Group, TbAssetBundle_Data_Obj_Group> TargetGrp_To_ABDataGroupObj
	{
		get { return _dic_TargetGrp_to_ABDataGroupObj; }
	}



	public int Refresh_Cost2Load()
	{
		P_CostToLoad = SearchForCost_Generic(_abDataObj, 0);

		return P_CostToLoad;
	}

	/// <summary>
	/// Counts every dependency node under dataObj, following only the first bundle data of each
	/// dependency group. Example: a root with two dependencies, the first having one of its own,
	/// gives 1, then 2 inside the recursion, then 3 for the second dependency, so the cost is 3.
	/// Returns 0 while data is not ready.
	/// </summary>
	private int SearchForCost_Generic(TbAssetBundle_Data_Obj dataObj, int baseCost)
	{
		if (!_isDataReady)
		{
			return 0;
		}

		int result = baseCost;

		TbAssetBundle_Depend_Obj[] dependObjs = dataObj.P_Depend_Objs;

		if (dependObjs != null && dependObjs.Length > 0)
		{
			for (int i = 0; i < dependObjs.Length; ++i)
			{
				result++;

				result = SearchForCost_Generic(dependObjs[i].P_AssetBundleDataGroup_Obj.P_AllBundleDatas[0], result);
			}
		}

		return result;
	}

	private void RegisterEvents()
	{
		if (_isRegisterEvent)
		{
			return;
		}

		RegisterEventExtra();

		_isRegisterEvent = true;
	}

	private void Un_RegisterEvents()
	{
		if (!_isRegisterEvent)
		{
			return;
		}

		Un_RegisterEventExtra();

		_isRegisterEvent = false;
	}

	protected virtual void RegisterEventExtra()
	{
		_on_Rep_Obj_DataReady += onRepObjDataReady;
	}

	protected virtual void Un_RegisterEventExtra()
	{
		_on_Rep_Obj_DataReady -= onRepObjDataReady;
	}

	/// <summary>
	/// Clearing the flag lets the next SetAndPrepareData mark the data ready again and raise the
	/// event once more.
	/// </summary>
	public virtual void Reload_RepData()
	{
		_isDataReady = false;
	}

	public virtual void Download_And_LoadAsset(bool downloadOnly = false)
	{

	}

	/// <summary>
	/// The flag is set before the cost refresh because SearchForCost_Generic returns 0 while data
	/// is not ready; the early return keeps the event from firing twice.
	/// </summary>
	private void MarkDataReady()
	{
		if (_isDataReady)
		{
			return;
		}

		_isDataReady = true;

		//refresh cost
		Refresh_Cost2Load(); ;

		_on_Rep_Obj_DataReady(this);
	}

	protected void SetAndPrepareData(TbAssetBundle_Data_Obj abDataObj)
	{
		_abDataObj = abDataObj;

		// Dependencies are prepared before data is marked ready so the cost and the listeners see
		// them.
		PrepareDependObj();

		MarkDataReady();
	}

	protected virtual void PrepareDependObj()
	{

	}

	protected virtual void onRepObjDataReady(Tb_Rep_Base whichRepObj)
	{

	}

	//==================================================
	public virtual void DoGeneralClosing()
	{
		Un_RegisterEvents();
	}

	protected virtual void SingleLoad()
	{
		// Each callback is hooked here and unhooked in Dispose; onError and onDone call Dispose,
		// so overrides of those should still call the base method.
		_wLoad = TbUtils.DownLoadAssetBundle(_abDataObj);
		_wLoad._OnStart += onStart;
		_wLoad._OnProgress += onProgress;
		_wLoad._OnError += onError;
		_wLoad._OnRetry += onRetry;
		_wLoad._OnTimeout += onTimeout;
		_wLoad._OnDone += onDone;
	}

	//==================================================
	//下载回调
	//==================================================
	public virtual void onStart(WWW2 www)
	{
	}

	public virtual void onProgress(WWW2 www, float progress)
	{
	}

	public virtual void onError(WWW2 www, string error)
	{
		Dispose();
	}

	public virtual void onRetry(WWW2 www)
	{
	}

	public virtual void onTimeout(WWW2 www)
	{
	}

	public virtual void onDone(WWW2 www)
	{
		Dispose();
	}

	//================================================
	protected void Dispose()
	{
		// Safe to call repeatedly: after the first call _wLoad is null and nothing is unhooked
		// again.
		if (_wLoad == null)
		{
			return;
		}

		_wLoad._OnStart -= onStart;
		_wLoad._OnProgress -= onProgress;
		_wLoad._OnError -= onError;
		_wLoad._OnRetry -= onRetry;
		_wLoad._OnTimeout -= onTimeout;
		_wLoad._OnDone -= onDone;

		_wLoad = null;
	}
}
