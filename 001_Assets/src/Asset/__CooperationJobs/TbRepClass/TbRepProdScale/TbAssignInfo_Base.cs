using UnityEngine;
using Oblavel;

public class TbAssignInfo_Base{

	/// <summary>
	/// Pairs a rep object with the bundle data to assign to it. Both are fixed after construction.
	/// </summary>
	public  TbAssignInfo_Base(Tb_Rep_Base repObj,TbAssetBundle_Data_Obj abDataObj)
	{
		P_ToWhich_RepObj = repObj;
		P_AssignedBundleData = abDataObj;
	}

	//who needs this data.
	public  Tb_Rep_Base P_ToWhich_RepObj 		{ get; private set; 	}
	//which data to assign.
	public  TbAssetBundle_Data_Obj P_AssignedBundleData { get; private set;  }
	
}
