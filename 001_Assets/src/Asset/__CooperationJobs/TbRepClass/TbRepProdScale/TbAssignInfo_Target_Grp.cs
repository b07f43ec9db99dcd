/*
 * Assignment record that adds a whole target group to the base's receiver and bundle entry.
 */
using UnityEngine;
using Oblavel;

public class TbAssignInfo_Target_Grp : TbAssignInfo_Base {
	
	public  TbAssignInfo_Target_Grp(Tb_Rep_Base repObj,TbAssetBundle_Depend_Targets_Group targetGrp,TbAssetBundle_Data_Obj abDataObj):base(repObj,abDataObj)
	{
		P_ToWhich_TargetGrp = targetGrp;
	}

	public  TbAssetBundle_Depend_Targets_Group P_ToWhich_TargetGrp { get; private set; }
}
