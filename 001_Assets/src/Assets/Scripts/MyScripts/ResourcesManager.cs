/*
 * Loads UI prefabs from Resources by an enum key. Awake publishes this component as the static
 * instance, and GetUiObjByUiType maps each listed ResourcesUiType to the prefab of the same name
 * under Resources/UIPrefabs.
 */
using UnityEngine;

public class ResourcesManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it is null until then, and any later instance replaces it.
    /// </summary>
    public static ResourcesManager instance;

    /// <summary>
    /// Holds the result of the most recent lookup.
    /// </summary>
    private GameObject obj;

    void Awake()
    {
        instance = this;
    }

    #region Api

    /// <summary>
    /// 根据UI类型获取tyPrefab
    /// 请严格遵守tyise文件夹的层级建立
    /// </summary>
    /// <param name="uiType"></param>
    /// <returns></returns>
    public GameObject GetUiObjByUiType(ResourcesUiType uiType)
    {
        // Each path must match the prefab's name and folder inside a Resources folder.
        // Resources.Load returns null for a missing path, and the as-cast gives null if the asset
        // is not a GameObject.
        switch (uiType)
        {
            case ResourcesUiType.Null:
                obj = null;
                break;
            case ResourcesUiType.SelectCityAddressItemUI:
                obj = Resources.Load("UIPrefabs/SelectCityAddressItemUI") as GameObject;
                break;
            case ResourcesUiType.ChangeCityPanelNew:
                obj = Resources.Load("UIPrefabs/ChangeCityPanelNew") as GameObject;
                break;
            case ResourcesUiType.ChangeCityPanelNew_Heng:
                obj = Resources.Load("UIPrefabs/ChangeCityPanelNew_Heng") as GameObject;
                break;
            case ResourcesUiType.SceneListItemUI:
                obj = Resources.Load("UIPrefabs/SceneListItemUI") as GameObject;
                break;
            case ResourcesUiType.EditPublishCenterChildItemUI:
                obj = Resources.Load("UIPrefabs/EditPublishCenterChildItemUI") as GameObject;
                break;
            case ResourcesUiType.FavourDesignerItemUI:
                obj = Resources.Load("UIPrefabs/FavourDesignerItemUI") as GameObject;
                break;
            case ResourcesUiType.FavourDesignWorkItemUI:
                obj = Resources.Load("UIPrefabs/FavourDesignWorkItemUI") as GameObject;
                break;
            case ResourcesUiType.ChatOppositeTextItemUI:
                obj = Resources.Load("UIPrefabs/ChatOppositeTextItemUI") as GameObject;
                break;
            case ResourcesUiType.ChatMyTextItemUI:
                obj = Resources.Load("UIPrefabs/ChatMyTextItemUI") as GameObject;
                break;
            case ResourcesUiType.MyWorkPublishFinishItemUI:
                obj = Resources.Load("UIPrefabs/MyWorkPublishFinishItemUI") as GameObject;
                break;
            default:
                break;

        }
        // A null result is logged with the type name and still returned, so callers must check for
        // null.
        if (obj == null)
        {
            Debug.Log("木有找到此类型Prefab---" + uiType);
        }
        return obj;
    }

    #endregion
}
