// The collect panel: lists the user's favourite design works (one CollectWorksItemUI each under "Grid", made from the "WorksItem" template), removes one, opens one.
using Oblavel;
using UnityEngine;

public class CollectPanelManager : MonoBehaviour
{
    public static CollectPanelManager instance;

    private GameObject worksGrid;
    private GameObject worksItem;
    private string deletingWorkId;

    /// <summary>
    /// Grid and WorksItem must be children, or Find returns null and Awake throws; the server
    /// events are hooked here and unhooked in OnDestroy, so replies arrive even while the panel is
    /// inactive.
    /// </summary>
    void Awake()
    {
        instance = this;
        worksGrid = transform.Find("Grid").gameObject;
        worksItem = transform.Find("WorksItem").gameObject;
        TbServerBridge._onGetFavourDesignWorksReturn += OnGetFavourDesignWorksReturn;
        TbServerBridge._onDeleteFavourDesign += OnDeleteFavourDesign;
    }

    void OnDestroy()
    {
        TbServerBridge._onGetFavourDesignWorksReturn -= OnGetFavourDesignWorksReturn;
        TbServerBridge._onDeleteFavourDesign -= OnDeleteFavourDesign;
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// Only turning the toggle on asks the server; the list arrives later through
    /// OnGetFavourDesignWorksReturn.
    /// </summary>
    public void OnWorksTogValueChange(bool isOn)
    {
        if (isOn)
        {
            TbServerBridge.Singleton.Tb_GetFavoriteDesignWorks();
        }
    }

    /// <summary>
    /// Only the latest id is kept: the delete reply carries no id, so OnDeleteFavourDesign removes
    /// the items matching whichever id was asked for last.
    /// </summary>
    public void DeleteCollectWork(string workId)
    {
        deletingWorkId = workId;
        TbServerBridge.Singleton.Tb_RemovefavourDesign(workId);
    }

    public void OnCollectWorksItemBtnClick(TbDesignWorkInfoLite worksItemDate)
    {
        // Opens the chosen work as a design set in view mode.
        TbServerBridge.Singleton.TbCommand_To_Load_Scene(worksItemDate.Id, Start3DSceneOption.Start_DesignSet, EditOption.View);
    }

    private void OnGetFavourDesignWorksReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbDesignWorkInfoLite[] infosLite)
    {
        // Any failure, or a null list, leaves the grid as it was.
        if (reqState != RequestState.Succeed || err != TbAbsoluteData.ErrType.AccessSucceed || null == infosLite)
        {
            return;
        }
        // Old items are cleared first so repeated toggles don't pile up copies; an empty array
        // leaves the grid empty.
        CoreUtility.DestroyAllChildrenImmediate(worksGrid);
        foreach (TbDesignWorkInfoLite info in infosLite)
        {
            GameObject item = ApplicationUiTool.Singleton.AddChild(worksGrid, worksItem);
            CollectWorksItemUI itemUI = item.GetComponent<CollectWorksItemUI>();
            // Added when the template lacks the component, so SetItem always has a target.
            if (null == itemUI)
            {
                itemUI = item.AddComponent<CollectWorksItemUI>();
            }
            itemUI.SetItem(info);
        }
    }

    private void OnDeleteFavourDesign(RequestState reqState, TbAbsoluteData.ErrType err, string msg, bool isDeleted)
    {
        if (reqState != RequestState.Succeed || err != TbAbsoluteData.ErrType.AccessSucceed || !isDeleted)
        {
            return;
        }
        // Every active item with the deleted id goes, duplicates included; GetComponentsInChildren
        // skips inactive items, and Destroy takes effect at the end of the frame.
        foreach (CollectWorksItemUI itemUI in worksGrid.GetComponentsInChildren<CollectWorksItemUI>())
        {
            if (itemUI.WorkID == deletingWorkId)
            {
                Destroy(itemUI.gameObject);
            }
        }
    }
}
