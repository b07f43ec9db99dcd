/*
 * Edits one published design work shown as a row. SetItem copies the work's fields, loads its
 * thumbnail, fills the style, price and area dropdowns from the panel manager's dictionaries and
 * asks the server for the work's sub-spaces. User edits flow back through the dropdown and input
 * listeners into the public read-only properties. Picking an image goes through the shared photo
 * object; only the row that asked handles its save event, moving the file into local storage and
 * recording its path in the manager. The sub-space reply rebuilds child rows under this row's
 * parent.
 */
using System.Collections;
using System.Collections.Generic;
using Oblavel;
using UnityEngine;
using UnityEngine.UI;

public class EditPublishCenterItemUI : MonoBehaviour
{
    private PersonalCenterPanelManager pcm;
    //风格下拉选框
    private Dropdown styleDropdown;
    //价钱下拉选框
    private Dropdown priceDropdown;
    //户型下拉选框
    private Dropdown areaDropdown;
    //介绍输入框
    private InputField desInput;

    //图像
    private Image showIma;
    private Button imaBtn;
    /// <summary>
    /// Set when this row opens the gallery. The photo-save event is static and reaches every row,
    /// so only the row holding this flag handles the result.
    /// </summary>
    private bool isWaitingRes;
    private TbDesignWorkInfo itemInfo;

    public string WorkId { get; private set; }
    public string WorkName { get; private set; }
    public string DesignerId { get; private set; }
    public string DesignTypeId { get; private set; }
    public string PriceTypeId { get; private set; }
    public string AreaTypeId { get; private set; }
    public string WorkThumbUrl { get; private set; }
    public string WorkDes { get; private set; }

    /// <summary>
    /// Dictionary keys in enumeration order. A dropdown index maps to the key at the same position,
    /// which is also that option's text.
    /// </summary>
    List<string> designTypeIdList = new List<string>();
    List<string> priceTypeIdList = new List<string>();
    List<string> areaTypeIdList = new List<string>();
    /// <summary>
    /// Slot in the manager's publish image path dictionary, assigned at the end of SetItem.
    /// </summary>
    private int imaKey;

    private void Awake()
    {
        styleDropdown = transform.Find("StyleDropdown").GetComponent<Dropdown>();
        styleDropdown.onValueChanged.AddListener(OnStyleValueChange);

        areaDropdown = transform.Find("AreaDropdown").GetComponent<Dropdown>();
        areaDropdown.onValueChanged.AddListener(OnAreaTypeValueChange);

        priceDropdown = transform.Find("PriceDropdown").GetComponent<Dropdown>();
        priceDropdown.onValueChanged.AddListener(OnPriceValueChange);

        desInput = transform.Find("DesInput").GetComponent<InputField>();
        desInput.onValueChanged.AddListener(OnDesInputValueChange);

        showIma = transform.Find("ShowIma").GetComponent<Image>();
        showIma.GetComponent<Button>().onClick.AddListener(OnImaBtnClick);


        // Both subscriptions are to static events, so OnDestroy must remove them or the destroyed
        // row would still be called.
        TbUCamObj._onSavePhotoCompleted += this.OnSavePhoto;

        // Defaults kept until a matching dropdown entry is selected.
        AreaTypeId = "0";
        DesignTypeId = "0";
        PriceTypeId = "0";

        pcm = PersonalCenterPanelManager.instance;

        TbServerBridge._onGetWorkSpace += TbServerBridge__onGetWorkSpace;


    }

    private void OnDestroy()
    {
        TbUCamObj._onSavePhotoCompleted -= this.OnSavePhoto;
        TbServerBridge._onGetWorkSpace -= TbServerBridge__onGetWorkSpace;
    }

    private void OnDesInputValueChange(string str)
    {
        WorkDes = str;
    }

    private void OnStyleValueChange(int arg0)
    {
        // For example, index 2 picks the third key of DesignStyleInfosDic and stores that entry's
        // StyleId. SetItem must have filled the list first.
        DesignTypeId = pcm.DesignStyleInfosDic[designTypeIdList[arg0]].StyleId;
    }

    private void OnAreaTypeValueChange(int arg0)
    {
        AreaTypeId = pcm.AreaStyleInfosDic[areaTypeIdList[arg0]].StyleId;
    }

    private void OnPriceValueChange(int arg0)
    {
        PriceTypeId = pcm.PriceInfosDic[priceTypeIdList[arg0]].StyleId;
    }

    private void OnImaBtnClick()
    {
        isWaitingRes = true;
        TbUCamObj.Singleton.StartPhotoFunctionality(TbUCamOption.Gallary, true); ;
    }
    private void OnSavePhoto(string str)
    {
        // An empty path means no photo was saved, and clearing the flag makes the check below drop
        // the event.
        if (string.IsNullOrEmpty(str))
        {
            isWaitingRes = false;
        }

        if (!isWaitingRes)
        {
            return;
        }
        isWaitingRes = false;
        // The name depends only on WorkId, so a second pick for the same work replaces the earlier
        // file.
        WorkThumbUrl = "designeWork" + WorkId + ".jpg";
        string dir = Application.persistentDataPath + "/PublishContent/";
        if (!System.IO.Directory.Exists(dir))
        {
            System.IO.Directory.CreateDirectory(dir);
        }
        // File.Move throws when the target already exists, hence the delete first.
        if (System.IO.File.Exists(dir + WorkThumbUrl))
        {
            System.IO.File.Delete(dir + WorkThumbUrl);
        }
        System.IO.File.Move(str, dir + WorkThumbUrl);
        StartCoroutine(LoadTexture(dir + WorkThumbUrl));
        // A second photo for this row overwrites its entry instead of adding a duplicate key.
        if (PersonalCenterPanelManager.instance.publishImaPathDic.ContainsKey(imaKey))
        {
            PersonalCenterPanelManager.instance.publishImaPathDic[imaKey] = dir + WorkThumbUrl;
        }
        else
        {
            PersonalCenterPanelManager.instance.publishImaPathDic.Add(imaKey, dir + WorkThumbUrl);
        }
    }
    private System.Collections.IEnumerator LoadTexture(string name)
    {
        // WWW needs a URL, so the absolute path gets the file scheme prefix.
        string path = "file://" + name;
        // 开始加载名为绝对路径的文件
        WWW www=  new WWW(path);
        // 加载完成之前等待
        yield return www;
        //加载完成后查看是否发生错误
        if (www.error != null)
        {
            OblavelEMObject.Singleton.ShowAlertView("加载图片：" + www.error, AlertViewDuration.Short); 
             yield break;
        }
        Texture2D texture = www.texture;
        // A pivot of (0,0) is the sprite's bottom-left corner.
        showIma.sprite =Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height),new Vector2(0,0));
    }

    public void SetItem(TbDesignWorkInfo itemInfo)
    {
        this.itemInfo = itemInfo;
        WorkId = itemInfo.Id;
        WorkName = itemInfo.Name;
        WorkThumbUrl = itemInfo.ThumbUrl;
        DesignerId = itemInfo.DesignerId;
        // WorkDes starts as the work name until OnDesInputValueChange replaces it when the user
        // types.
        WorkDes = itemInfo.Name;

        ApplicationUiTool.Singleton.LoadTexture2DByPath(itemInfo.ThumbUrl, LoShowImaReturn);

        TbServerBridge.Singleton.Tb_GetWorkSpace(itemInfo.Id);

        // Marks this row as the one expecting the next workspace reply. The static handler ignores
        // replies when this flag is not set.
        isGetWorkSpaceWaitingRes = true;


        if (pcm.DesignStyleInfosDic!=null&& pcm.DesignStyleInfosDic.Count>0)
        {
            styleDropdown.ClearOptions();
            designTypeIdList.Clear();

            foreach (var item in pcm.DesignStyleInfosDic)
            {
                designTypeIdList.Add(item.Key);
            }
            styleDropdown.AddOptions(designTypeIdList);

            for (int i = 0; i < designTypeIdList.Count; i++)
            {
                // Keys are unique, so at most one index matches. Setting Dropdown.value fires
                // onValueChanged only when the index changes. The handler is therefore called
                // directly, so DesignTypeId is set even when the match is index 0 and already
                // selected.
                if (designTypeIdList[i] == itemInfo.DesignType)
                {
                    styleDropdown.value = i;
                    OnStyleValueChange(i);
                }
            }

        }

        if (pcm.PriceInfosDic != null && pcm.PriceInfosDic.Count>0)
        {
            priceDropdown.ClearOptions();
            priceTypeIdList.Clear();

            foreach (var item in pcm.PriceInfosDic)
            {
                priceTypeIdList.Add(item.Key);
            }
            // No entry is preselected here, so PriceTypeId changes only through
            // OnPriceValueChange.
            priceDropdown.AddOptions(priceTypeIdList);
        }

        if (pcm.AreaStyleInfosDic != null && pcm.AreaStyleInfosDic.Count>0)
        {
            areaDropdown.ClearOptions();
            areaTypeIdList.Clear();

            foreach (var item in pcm.AreaStyleInfosDic)
            {
                areaTypeIdList.Add(item.Key);
            }
            areaDropdown.AddOptions(areaTypeIdList);

            for (int i = 0; i < areaTypeIdList.Count; i++)
            {
                if (areaTypeIdList[i] == itemInfo.RoomSpace)
                {
                    areaDropdown.value = i;
                    OnAreaTypeValueChange(i);
                }
            }
        }
        // Taken after the dropdowns are filled. OnSavePhoto stores this row's image path under
        // this key.
        imaKey =PersonalCenterPanelManager.instance.GetPublishImaPathKey();

    }

    /// <summary>
    /// Callback for the thumbnail load. On failure, the image keeps its current sprite.
    /// </summary>
    private void LoShowImaReturn(bool arg1, Texture2D arg2)
    {
        if (arg1)
        {
            showIma.sprite = Sprite.Create(arg2, new Rect(0, 0, arg2.width, arg2.height), Vector2.zero);
        }
    }

    // 子空间获取
    GameObject editPublishCenterChildItemPrefab;
    bool isGetWorkSpaceWaitingRes;

    void TbServerBridge__onGetWorkSpace(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbRoomSpaceLite[] roomSpace)
    {
        if (!isGetWorkSpaceWaitingRes)
        {
            return;
        }
        isGetWorkSpaceWaitingRes = false;

        // Child rows are removed before the result is checked, so a failed or empty reply leaves
        // none.
        ApplicationUiTool.Singleton.ClearChild(transform.parent, 1);
        if (reqState == RequestState.Open && err == TbAbsoluteData.ErrType.Ok)
        {
            if (roomSpace!=null&&roomSpace.Length>0)
            {
                // The prefab is fetched once per row and then reused.
                if (editPublishCenterChildItemPrefab == null)
                {
                    editPublishCenterChildItemPrefab = ResourcesManager.instance.GetUiObjByUiType(ResourcesUiType.EditPublishCenterChildItemUI);
                }

                for (int i = 0; i < roomSpace.Length; i++)
                {
                   // Adds one child row for each returned room space, in array order.
                   ApplicationUiTool.Singleton.AddChild(transform.parent.gameObject.gameObject, editPublishCenterChildItemPrefab).GetComponent<EditPublishCenterChildItemUI>().SetItem(roomSpace[i]);
                }
            }

        }
        else
        {
            OblavelEMObject.Singleton.ShowAlertView("获取子空间失败", AlertViewDuration.Short);
            Debug.Log("获取子空间失败");
        }
    }



}
