/*
 * Shows one collected design work in a list and turns pointer timing into gestures. SetItem fills
 * the texts and asks ApplicationUiTool to load the thumbnail, which arrives later through
 * OnThumbLoaded. A quick tap opens the work through CollectPanelManager. Holding shows the delete
 * button, which is hidden again 1.5 seconds after a long release or after the pointer leaves
 * mid-press. The delete button passes the work ID back to CollectPanelManager.
 */
using QFramework;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using UnityEngine.EventSystems;
using Oblavel;

public class CollectWorksItemUI : MonoBehaviour
    , IPointerDownHandler
    , IPointerUpHandler
    , IPointerExitHandler
{
    private Image showIma;
    private Text designerNameTe;
    private Text collectAndSeeNumTe;
    private Button deleteBtn;
    private TbDesignWorkInfoLite worksItemDate;
    private bool isDown;
    private float lastInvokeTime;
    private float downTime;

    public string WorkID { get; private set; }

    void Awake()
    {
        showIma = transform.Find("ShowIma").GetComponent<Image>();
        designerNameTe = transform.Find("Designer").GetComponent<Text>();
        collectAndSeeNumTe = transform.Find("CollectAndSeeNum").GetComponent<Text>();
        // GetButton attaches the click listener here, once per item, so SetItem can be called
        // again without adding more listeners.
        deleteBtn = ApplicationUiTool.Singleton.GetButton(OnDeleteBtnClick, transform, "DeleteBtn");
    }

    public void SetItem(TbDesignWorkInfoLite worksItemDate)
    {
        this.worksItemDate = worksItemDate;
        WorkID = worksItemDate.Id;

        ApplicationUiTool.Singleton.LoadTexture2DByPath(worksItemDate.ThumbUrl, OnThumbLoaded);

        designerNameTe.text = worksItemDate.Name;
        collectAndSeeNumTe.text = worksItemDate.ClickCount;
    }

    private void OnThumbLoaded(bool isSuccess, Texture2D texture)
    {
        if (isSuccess)
        {
            // The sprite covers the whole texture, and its pivot is at the bottom-left corner.
            showIma.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        }
        else
        {
            Debug.Log("设置头像失败");
        }
    }

    private void OnDeleteBtnClick()
    {
        // Covers a delete press that arrives before SetItem has supplied data.
        if (worksItemDate == null)
        {
            Debug.Log("当前作品信息为空");
            return;
        }
        CollectPanelManager.instance.DeleteCollectWork(worksItemDate.Id);
    }

    void Update()
    {
        // lastInvokeTime is the press time at first, so the button appears once the hold passes 1
        // second and is re-shown about once per second after that while held.
        if (isDown && Time.time - lastInvokeTime > 1)
        {
            ChangePos();
            lastInvokeTime = Time.time;
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        isDown = false;
        // A release under 0.3 s counts as a tap, and one between 0.3 and 1 s does nothing. One
        // over 1 s, after the button was shown, leaves the user 1.5 s to press delete before it
        // hides.
        if (Time.time - downTime < 0.3)
        {
            CollectPanelManager.instance.OnCollectWorksItemBtnClick(worksItemDate);

        }
        else if (Time.time - downTime > 1)
        {
            Invoke("ChangePosToNormal", 1.5f);
        }
        isDown = false;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (isDown)
        {
            // Leaving while pressed also schedules the hide, and clearing isDown stops Update from
            // showing the button again.
            Invoke("ChangePosToNormal", 1.5f);
        }
        isDown = false;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        isDown = true;
        lastInvokeTime = downTime = Time.time;
        Debug.Log("按下：isDown " + isDown);
    }

    /// <summary>
    /// 按下不动超过1秒显示删除按钮
    /// </summary>
    void ChangePos()
    {
        deleteBtn.gameObject.SetActive(true);
    }
    /// <summary>
    /// 隐藏删除按钮
    /// </summary>
    void ChangePosToNormal()
    {
        deleteBtn.gameObject.SetActive(false);
    }
}
