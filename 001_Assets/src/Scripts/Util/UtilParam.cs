// The app's 3D-session state: which scene, channel and mode the user is in, shared by the scene scripts.
using UnityEngine;
using Oblavel;
using Network;

public enum SceneOpe
{
    brands_project,
    diy_project,
    recommend_project,
}

public enum AddEntityPattern
{
    StardardOpe,
    IntelligenceOpe,
}

/// <summary>
/// Holds only fields, with no logic or checks. Whichever script writes a field sets what the others
/// read, and each field starts at null, false or zero until written.
/// </summary>
public class UtilParam : TSingleton<UtilParam>
{
    public string designWorkIdOrEmptySceneId;
    public string newOrOverWrittenDesignWorkId;
    public string themeId;
    public string work_name;
    public Start3DSceneOption startOption;
    public EditOption editOption;
    public SceneOpe currentScene;
    public MessageReceive.ret_3d_priv_struct current_3d_priv;
    public SaveOneKeyLayout.ThemeStruct data;
    public TbDesignSet_SceneData_Obj sceneData;
    public TbProduct_Rep_Obj prod_rep_in_single_pattern_list;

    public bool isHall;
    public bool is_other_works;
    public bool singlePattern;
    public bool VrMode;
    public AddEntityPattern opeAddEntity;
    /// <summary>
    /// A byte, so channel values run from 0 to 255.
    /// </summary>
    public byte channel;
    public int spaceName;

    /// <summary>
    /// Only playHigh has a starting value, 1.6. The other heights and the player's original
    /// position stay zero until set.
    /// </summary>
    public float playHigh = 1.6f;
    public float onWallWidth;
    public Vector3 onFloorHigh;
    public Vector3 inFloorHigh;
    public Vector3 onDeskHigh;
    public Vector3 onCeilingHigh;
    public Vector3 originPlayerPosition;
}
