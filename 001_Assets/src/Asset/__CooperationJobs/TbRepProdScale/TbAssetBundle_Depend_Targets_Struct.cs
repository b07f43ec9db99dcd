/*
 * A dependency target holds a name, a structure path and a bundle name, plus optional UV tiling
 * data attached later through Set_MattUvInfo. It can be built from strings or from a JSON node;
 * only the structure path can be reassigned afterwards.
 */
using Effuse.Injection;
using UnityEngine;
using Oblavel;
using SimpleJSON;


public class TbAssetBundle_Depend_Target{

	public  TbAssetBundle_Depend_Target(string targName,string  sPath,string inBund)
	{
		P_Target_Name = targName;
		P_Struct_Path = sPath;
		P_In_Bundle = inBund;
		P_MattUvInfo  = null;
	}

	/// <summary>
	/// A key that is missing or has a null value leaves its property as an empty string, never
	/// null.
	/// </summary>
	public  TbAssetBundle_Depend_Target(JSONNode depTargetNode)
	{
		P_Target_Name = string.Empty;
		JSONNode targetNode = depTargetNode["Target_Name"];
		if(targetNode!= null) P_Target_Name = targetNode.Value ?? string.Empty;
		
		P_Struct_Path = string.Empty;
		targetNode = depTargetNode["Struct_Path"];
		if(targetNode != null) P_Struct_Path = targetNode.Value ?? string.Empty;
		
		P_In_Bundle = string.Empty;
		targetNode = depTargetNode["In_Bundle"];
		if(targetNode != null) P_In_Bundle = targetNode.Value ?? string.Empty;

		P_MattUvInfo = null;
	}

	public  string P_Target_Name 	{ get; private set; 	}
	public  string P_Struct_Path 	{ get; set; 	}
	public  string P_In_Bundle 	    { get; private set; 	}

	public  void   Set_MattUvInfo(TbMattUvPosSizeInfo mattUvSizeInfo)
	{
		P_MattUvInfo = mattUvSizeInfo;
	}

	public TbMattUvPosSizeInfo P_MattUvInfo { get; private set; } 

	/// <summary>
	/// 克隆一个副本,不管数据
	/// </summary>
	public  TbAssetBundle_Depend_Target Clone() {
		// The copy gets the three strings but not P_MattUvInfo, which starts as null.
		return  new   TbAssetBundle_Depend_Target(P_Target_Name,P_Struct_Path,P_In_Bundle);
	}
	
}
