/*
 * Wraps an array of bundle entries, possibly null, fixed at construction.
 */
using UnityEngine;
using Oblavel;

public class TbAssetBundle_Data_Obj_Group {

	public TbAssetBundle_Data_Obj_Group(TbAssetBundle_Data_Obj[] bundles) {
		P_AllBundleDatas = bundles;
	}

	public TbAssetBundle_Data_Obj[] P_AllBundleDatas { get; private set; }
}
