/*
 * Assignment record that adds one dependency target to the base's receiver and bundle entry.
 */
using UnityEngine;
using Oblavel;


public class TbAssignInfo_Target_Each : TbAssignInfo_Base {

	public  TbAssignInfo_Target_Each(Tb_Rep_Base repObj,TbAssetBundle_Depend_Target target,TbAssetBundle_Data_Obj abDataObj):base(repObj,abDataObj)
	{
		P_ToWhich_Target = target;
	}

	public  TbAssetBundle_Depend_Target P_ToWhich_Target { get; private set; }
}
