/*
 * After a scene finishes loading, asks the asset manager whether the scene has elements with
 * changeable material or texture, then sets the cell size of the MainButton grid under the
 * AddEntity panel's Tree. The width is 75 when it does and 150 when it does not; the height stays
 * 50. The handler relies on AddEntity.Me already being set when the event fires.
 */
using UnityEngine;
using UnityEngine.UI;

public class AddEntityManager : MonoBehaviour
{
    private bool IsShow;
    void Start()
    {
        TbEmptyScene_Rep_Obj._on_TbEmptyScene_Rep_Obj_LoadScene_Completed += TbEmptyScene_Rep_Obj__on_TbEmptyScene_Rep_Obj_LoadScene_Completed;
    }
    void TbEmptyScene_Rep_Obj__on_TbEmptyScene_Rep_Obj_LoadScene_Completed(TbEmptyScene_Rep_Obj whichEmptyScene, bool wasDownloadOnly, bool isLoaded)
    {
        // Download-only or unfinished loads leave the layout as it was.
        if (isLoaded)
        {
            IsShow = com.welvilin.SingletonSpawningMonoBehaviour<Oblavel.AssetBundleManager.TbAssetsManager>.Singleton.Ask_IfEmptyScene_Element_HasChangable_MaterialOrTexture();
            GameObject tree = CoreUtility.findGameObject(AddEntity.Me.gameObject, "Tree");
            if (IsShow)
            {
                tree.transform.FindChild("MainButton").GetComponent<GridLayoutGroup>().cellSize = new Vector2(75f, 50f);
            }
            else
            {
                tree.transform.FindChild("MainButton").GetComponent<GridLayoutGroup>().cellSize = new Vector2(150f, 50f);
            }
        }
    }
    void OnDestroy()
    {
        // The event is static, so without this removal it would keep calling into a destroyed
        // object.
        TbEmptyScene_Rep_Obj._on_TbEmptyScene_Rep_Obj_LoadScene_Completed -= TbEmptyScene_Rep_Obj__on_TbEmptyScene_Rep_Obj_LoadScene_Completed;
    }
    void Update()
    {
    }
}
