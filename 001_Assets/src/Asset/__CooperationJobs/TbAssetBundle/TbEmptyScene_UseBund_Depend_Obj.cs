/*
 * Pairs a group of dependency targets with the ID of the bundle they depend on. Both are fixed at
 * construction, and the target array is wrapped in a new group.
 */
using UnityEngine;
using Oblavel;


public class TbEmptyScene_UseBund_Depend_Obj {

	private readonly string _depBundId;

	public TbEmptyScene_UseBund_Depend_Obj(TbAssetBundle_Depend_Target[] targs, string  depBundId) {

		P_TargetGroup_Obj = new TbAssetBundle_Depend_Targets_Group(targs);

		_depBundId = depBundId;
	}

	public TbAssetBundle_Depend_Targets_Group  P_TargetGroup_Obj					{  get; private set; }	
	public string                              P_DepBundleId 		{ get { return _depBundId; } }
	
}
