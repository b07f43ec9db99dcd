// Ids of the app's global events (UtilGlobalEvent). The files name one event under several enums: equal ids join them.
public enum GloablEvent
{
    CompleteLoadEmptySceneOrAllEntity = 109,
    LoadMyHome = 110,
    ShowIntelliProgress = 113,
    EndShowIntelliProgress = 114,
    LoadingShowIntelliProgress = 115,
    Message_Tip = 200,
    Camera_Change = 205,
}

// ShowFPS's own event (its handler stops the FPS check); Camera_Change's id has another meaning for LoadingPanel.
public enum GlobalEvent
{
    FPSTest = 206,
}

public enum EventCode
{
    ERROR_WHILE_INSTANCE_ONE_ENTITY = 100,
    ABORT_ONE_KEY_DESIGN = 101,
    LAYOUT_PRODUCT_INTELLIGENCE = 107,
    /// <summary>
    /// ONE_KEY_LAYOUT_DESIGN_FINISH takes LoadMyHome's id 110, so triggering either name reaches
    /// the same handlers.
    /// </summary>
    ONE_KEY_LAYOUT_DESIGN_FINISH = (int)GloablEvent.LoadMyHome,
    DESIGN_CHANNEL_INTELLI = 111,
    DESIGN_CONVERT_INTELLI = 112,
    NETWORK_ERROR_FAILER = (int)GloablEvent.Message_Tip,
}

public enum UtilEventType
{
    /// <summary>
    /// GET_THEME_MODEL_LIST resolves to 112 through EventCode.DESIGN_CONVERT_INTELLI.
    /// </summary>
    GET_THEME_MODEL_LIST = (int)EventCode.DESIGN_CONVERT_INTELLI,
    /// <summary>
    /// The theme-loading ids reuse the progress ids 113 to 115, so handlers for ShowIntelliProgress
    /// and its siblings also run for these.
    /// </summary>
    BEGIN_LOAD_THEME = (int)GloablEvent.ShowIntelliProgress,
    END_LOAD_THEME = (int)GloablEvent.EndShowIntelliProgress,
    LOAD_THEME_PROCESS = (int)GloablEvent.LoadingShowIntelliProgress,
    LOAD_THEME_FAILED = (int)GloablEvent.Message_Tip,
}

public enum EVENT_TYPE
{
    LOAD_LEGACY_INTELLISPACELAYOUT = 116,
    SHOW_MESSAGE = (int)GloablEvent.Message_Tip,
    TIP_MESSAGE = 201,
    THREED_PRIV = 211,
}

public enum UtilEventID
{
    EntityRotationAngleChange = 202,
}

public enum XEventID
{
    DisplayDebug = (int)GloablEvent.Message_Tip,
    /// <summary>
    /// EntitySelected shares 202 with EntityRotationAngleChange, and ChangeSceneParam shares 211
    /// with THREED_PRIV.
    /// </summary>
    EntitySelected = (int)UtilEventID.EntityRotationAngleChange,
    ChangeSceneParam = (int)EVENT_TYPE.THREED_PRIV,
}

public enum EventGlobalId
{
    VrTipMessage = 203,
}

public enum RepObjEvent
{
    RepObj_Replace_Success = (int)EventCode.LAYOUT_PRODUCT_INTELLIGENCE,
    NetworkError = (int)GloablEvent.Message_Tip,
    /// <summary>
    /// Both failure names map to 200, so one handler on 200 receives both, along with every other
    /// Message_Tip alias.
    /// </summary>
    RepObjFail = (int)GloablEvent.Message_Tip,
}

public enum RecordInfoCode
{
    Error = (int)GloablEvent.Message_Tip,
}

public enum EUTBToEntityGlobalEvent
{
    eUTBToEntityGlobalEvent_Entity_DeleteFurniture = 230,
    /// <summary>
    /// Has no explicit value, so it follows the previous member and is 231.
    /// </summary>
    eUTBToEntityGlobalEvent_DetailEventBox_ClearBoard,
}
