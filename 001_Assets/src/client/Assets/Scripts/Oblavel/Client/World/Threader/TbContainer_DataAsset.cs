// One object of a loaded scene or product that a dependency bundle dresses: the object, its target, the bundle data and the loaded asset.
using UnityEngine;

public class TbContainer_DataAsset
{
    public GameObject P_TargetObj_GameObject { get; set; }
    public Object P_DepBund_LoadedAsset_OrNull { get; set; }
    public TbAssetBundle_Data_Obj P_DepBund_DataObj { get; set; }
    public TbAssetBundle_Depend_Target P_TargetObj { get; set; }
}
