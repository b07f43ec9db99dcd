/*
 * Shows one saved design work as a row and forwards its two buttons to
 * PersonalCenterPanelManager.instance. Opening the 3D scene passes the stored record, while
 * publishing passes the row itself. SetItem must run first; until then both clicks only log.
 */
using UnityEngine;
using UnityEngine.UI;
using Oblavel;

public class SceneListItemUI : MonoBehaviour {
    Text sceneNameTe;
    Text saveTimeTe;
    /// <summary>
    /// Readable from outside, but set only through SetItem.
    /// </summary>
    public TbDesignWorkInfo itemInfo { get;private set; }
    void Awake()
    {
        sceneNameTe =this.transform.Find("DesigneWorkTe").GetComponent<Text>();
        saveTimeTe = this.transform.Find("SaveTimeTe").GetComponent<Text>();
        
        Button publishBtn = this.transform.Find("PublishBtn").GetComponent<Button>();
        publishBtn.onClick.AddListener(OnPublishBtnClick);

        Button to3DSceneBtn = this.transform.Find("To3DSceneBtn").GetComponent<Button>();
        to3DSceneBtn.onClick.AddListener(OnTo3DSceneBtnClick);
    }
    public void SetItem(TbDesignWorkInfo itemInfo)
    {
        this.itemInfo = itemInfo;
        // The first label takes the record's DesignType and the second its Name.
        this.sceneNameTe.text = itemInfo.DesignType;
        this.saveTimeTe.text = itemInfo.Name;
    }

    void OnTo3DSceneBtnClick()
    {
        if (itemInfo != null)
        {
            PersonalCenterPanelManager.instance.OnSceneListItemTo3DSceneClick(this.itemInfo);
        }
        else
        {
            Debug.Log("你点击的场景信息为空");
        }
    }
    void OnPublishBtnClick()
    {
        if (this.itemInfo != null)
        {
            PersonalCenterPanelManager.instance.OnSceneListItemImaClick(this);
        }
        else
        {
            Debug.Log("你点击的场景信息为空");
        }
    }
}
