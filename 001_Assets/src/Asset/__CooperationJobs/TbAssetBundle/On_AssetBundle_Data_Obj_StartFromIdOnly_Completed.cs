// Raised when a bundle's data, asked for by id alone, has come back from the server (succeeded or not).
public delegate void On_AssetBundle_Data_Obj_StartFromIdOnly_Completed(TbAssetBundle_Data_Obj whichDataObj, bool isSucceed);
