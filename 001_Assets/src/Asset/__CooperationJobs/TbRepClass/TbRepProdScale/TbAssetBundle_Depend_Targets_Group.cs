/*
 * Holds a target array, which may be null and cannot be replaced after construction.
 */
using UnityEngine;
using Oblavel;

//ab包依赖节点下,targets节点为介,和后续的ab数据依赖节点,所组成的一个完整的管理类.
public class TbAssetBundle_Depend_Targets_Group{

	public  TbAssetBundle_Depend_Targets_Group(TbAssetBundle_Depend_Target[] targetGrp) {
		P_TargetGrp = targetGrp;
	}

	public  TbAssetBundle_Depend_Target[] P_TargetGrp { get; private set; }
	
}
