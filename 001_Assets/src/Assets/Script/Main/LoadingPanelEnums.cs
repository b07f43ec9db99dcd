// LoadingPanel's names: the panels it opens, why a resource failed, the shared channels, the rooms with a chandelier marker, the chandelier layout type.
public enum TypeOfPanel
{
    Scene3D,
    EasyTouchControls,
    EffectMessageTip,
}

public enum ResourceLoadErrorMsg
{
    unKnow,
    _on_TbEmptyScene_Rep_Obj_Download_Failed,
    _on_TbEmptyScene_Rep_Obj_PrepareData_Failed,
    _on_TbEmptyScene_Rep_Obj_DataNotReady_Warning,
    _on_DesignSet_EmptyScene_DownloadFailed,
    _on_DesignSet_Prepare_EmptyScene_RepData_UsedUpAllAutoRetry,
    _on_DownloadAndLoad_Products_Failed,
}

public enum MarkChannel
{
    ChannelAll = (int)BaseTag.channelTag.客厅,
    ChannelPrivate = (int)BaseTag.channelTag.餐厅,
}

public enum CSpaceName
{
    KT = (int)BaseTag.channelTag.客厅,
    CT = (int)BaseTag.channelTag.餐厅,
    ZW = (int)BaseTag.channelTag.主卧,
    CW = (int)BaseTag.channelTag.次卧,
    XHF = (int)BaseTag.channelTag.儿童房,
}

public enum Product_Layout_enum
{
    枝型吊灯 = 15,
}
