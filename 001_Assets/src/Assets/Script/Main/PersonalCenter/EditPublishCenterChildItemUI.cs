/*
 * Edits one sub-space of a published work. SetItem stores the space id and name, and the name and
 * description input fields write their text into private fields exposed through read-only
 * properties. Clicking the image sets a waiting flag and opens the gallery through TbUCamObj. The
 * static save-photo event then moves the picked file into a PublishContent folder under
 * persistentDataPath, records that path in the manager's publishImaPathDic under a key fetched in
 * Awake, and loads the file into the image through a coroutine. The event handler is attached in
 * Awake and removed in OnDestroy.
 */
using Oblavel;
using UnityEngine;
using UnityEngine.UI;

public class EditPublishCenterChildItemUI : MonoBehaviour 
{
    private string space_id=  string.Empty;
    public string Space_thumb
    {
        get
        {
            return space_thumb;
        }
    }
    public string Space_name
    {
        get
        {
            return space_name;
        }
    }
    public string Space_description
    {
        get
        {
            return space_description;
        }
    }
    public string Space_id
    {
        get
        {
            return space_id;
        }
    }
    private string space_thumb=  string.Empty;
    private string space_name= string.Empty;
    private string space_description= string.Empty;

    private PersonalCenterPanelManager pcm;


    // 空间描述
    private InputField desInput;
    //子空间名称
    private InputField childNameInput;

    //图像
    private Image showIma;
    private Button imaBtn;
    /// <summary>
    /// _onSavePhotoCompleted is static and shared by every subscribed item, so this flag makes only
    /// the item whose image was clicked handle the result.
    /// </summary>
    private bool isWaitingRes;
    private int imaKey;


    private void Awake()
    {
        desInput = transform.Find("DesInput").GetComponent<InputField>();
        desInput.onValueChanged.AddListener(OnDesInputValueChange);


        childNameInput = transform.Find("ChildNameInput").GetComponent<InputField>();
        childNameInput.onValueChanged.AddListener(OnChildNameInputValueChange);

        showIma = transform.Find("ShowIma").GetComponent<Image>();
        showIma.GetComponent<Button>().onClick.AddListener(OnImaBtnClick);

        TbUCamObj._onSavePhotoCompleted += this.OnSavePhoto;

        pcm = PersonalCenterPanelManager.instance;
        // This key identifies this item's entry in publishImaPathDic for the whole life of the
        // item.
        imaKey = PersonalCenterPanelManager.instance.GetPublishImaPathKey();
    }

    private void OnDestroy()
    {
        TbUCamObj._onSavePhotoCompleted -= this.OnSavePhoto;
    }
    private void OnDesInputValueChange(string str)
    {
        space_description = str;
    }
    private void OnChildNameInputValueChange(string str)
    {
        space_name = str;
    }

    private void OnImaBtnClick()
    {
        isWaitingRes = true;
        TbUCamObj.Singleton.StartPhotoFunctionality(TbUCamOption.Gallary, true); ;
    }
    private void OnSavePhoto(string str)
    {
        // A null or empty path clears the wait, so the return below drops the event without
        // touching any file.
        if (str==null||str==string.Empty)
        {
            isWaitingRes = false;
        }

        if (!isWaitingRes)
        {
            return;
        }
        isWaitingRes = false;
        // The file name comes from the space id, so id "12" gives "spaceRoom12.jpg". Picking again
        // for the same space replaces the earlier file.
        space_thumb = "spaceRoom"+ space_id + ".jpg";
        string dir = Application.persistentDataPath + "/PublishContent/";
        if (!System.IO.Directory.Exists(dir))
        {
            System.IO.Directory.CreateDirectory(dir);
        }
        // The old file is deleted first because File.Move throws when the destination already
        // exists.
        if (System.IO.File.Exists(dir + space_thumb))
        {
            System.IO.File.Delete(dir + space_thumb);
        }
        System.IO.File.Move(str, dir + space_thumb);
        // The entry is updated or added, so the dictionary keeps one path per key.
        if (PersonalCenterPanelManager.instance.publishImaPathDic.ContainsKey(imaKey))
        {
            PersonalCenterPanelManager.instance.publishImaPathDic[imaKey] = dir + space_thumb;
        }
        else
        {
            PersonalCenterPanelManager.instance.publishImaPathDic.Add(imaKey, dir + space_thumb);
        }
       
        StartCoroutine(LoadTexture(dir + space_thumb));
    }
    private System.Collections.IEnumerator LoadTexture(string name)
    {
        string path = "file://" + name;
        // 开始加载名为绝对路径的文件
        WWW www = new WWW(path);
        // 加载完成之前等待
        yield return www;
        //加载完成后查看是否发生错误
        if (www.error != null)
        {
            OblavelEMObject.Singleton.ShowAlertView("加载图片：" + www.error, AlertViewDuration.Short);
            yield break;
        }
        Texture2D texture = www.texture;
        // The sprite covers the whole texture, with its pivot at the bottom-left corner.
        showIma.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
    }

    public void SetItem(TbRoomSpaceLite date)
    {
        // Only the id and name come from the record. The description stays empty until the user
        // types one.
        space_id = date.P_SpaceId;
        space_name= date.P_SpaceName;
        childNameInput.text = space_name;
    }
}
