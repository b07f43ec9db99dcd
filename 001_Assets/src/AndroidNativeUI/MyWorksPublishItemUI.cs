/*
 * Shows one published-work entry. SetItem stores the record, writes its FavourHowManyTimes text
 * and loads the thumbnail asynchronously. A click hands the stored record to
 * PersonalCenterPanelManager.instance.
 */
using UnityEngine;
using UnityEngine.UI;
using Oblavel;
/// <summary>
/// 个人中心->首页->发布->item
/// </summary>
public class MyWorksPublishItemUI : MonoBehaviour
{
    Image showIma;
    Text timeTe;
    Text desTe;
    ApplicationUiTool ut;

    public TbDesignWorkInfo myWorkDate { get; private set; }

    // Use this for initialization
    void Awake()
    {
        ut = ApplicationUiTool.Singleton;
        // The lookups need children named exactly ShowIma, Time and Des, and Awake must run before
        // SetItem, which uses these references.
        showIma = transform.Find("ShowIma").GetComponent<Image>();
        timeTe = transform.Find("Time").GetComponent<Text>();
        desTe = transform.Find("Des").GetComponent<Text>();
        
        GetComponent<Button>().onClick.AddListener(OnItemClick);
    }

    public void SetItem(TbDesignWorkInfo date)
    {
        myWorkDate = date;

        timeTe.text = date.FavourHowManyTimes;
        ut.LoadTexture2DByPath(date.ThumbUrl, SetShowImaReturn);
    }

    private void SetShowImaReturn(bool arg1, Texture2D arg2)
    {
        // When the load reports failure, the previous sprite stays in place.
        if (arg1 == true)
        {
            // The sprite covers the whole texture, with its pivot at the bottom-left corner.
            showIma.sprite = Sprite.Create(arg2, new Rect(0, 0, arg2.width, arg2.height), Vector2.zero);
        }
    }

    void OnItemClick()
    {
        PersonalCenterPanelManager.instance.OnMyWorkItemClick(myWorkDate);
    }
}
