/*
 * One dependency node: its target array and its nested bundle entries. Each is wrapped in a group
 * object that is always created, even around a null array, so callers need null checks only on the
 * inner arrays.
 */
using UnityEngine;
using Oblavel;

public class TbAssetBundle_Depend_Obj {

	public TbAssetBundle_Depend_Obj(TbAssetBundle_Depend_Target[] targs,TbAssetBundle_Data_Obj[] bunds) {

		P_TargetGroup_Obj = new TbAssetBundle_Depend_Targets_Group(targs);

		P_AssetBundleDataGroup_Obj = new TbAssetBundle_Data_Obj_Group(bunds);
	}

	public TbAssetBundle_Depend_Targets_Group P_TargetGroup_Obj	{  get; private set; }

	public TbAssetBundle_Data_Obj_Group P_AssetBundleDataGroup_Obj    { get; private set; }
	
}
