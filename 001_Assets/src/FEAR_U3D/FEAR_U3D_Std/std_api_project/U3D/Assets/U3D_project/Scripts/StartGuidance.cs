/*
 * A guide made of four swipeable pages that snap into place and keep a row of toggles in step.
 * While not dragging, Update eases the scroll position toward targetPos. OnEndDrag picks the page
 * to snap to, and a tap on a page advances it. Each page's first child skips the guide, which
 * fades out, hides and asks for the main UI.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class StartGuidance : MonoBehaviour, IEndDragHandler, IBeginDragHandler {

    ScrollRect sr;
    Transform togGroup;//选择小按钮
    /// <summary>
    /// The normalized scroll positions of the four pages. Toggle i under SelectTog marks page i.
    /// </summary>
    float[] posArray=new float[4] {0f,0.33333334f,0.6666667f,1f };
    int arrayIndex = 0;
    float targetPos;
    bool isDrag;
    void Awake()
    {
        sr=transform.GetComponent<ScrollRect>();
        togGroup = transform.Find("SelectTog");
        Transform grid = transform.Find("Grid");
        // Every Grid child's first child must have a Button; it skips the guide.
        for (int i = 0; i < grid.childCount; i++)
        {
            Transform closeBtn = grid.GetChild(i).GetChild(0);
            closeBtn.GetComponent<Button>().onClick.AddListener(SkipGuidance);
        }
        for (int i = 0; i < grid.childCount; i++)
        {            
            grid.GetChild(i).GetComponent<Button>().onClick.AddListener(GuidanceClick);
        }
        // The guide forces landscape-left orientation as soon as it wakes.
        Screen.orientation = ScreenOrientation.LandscapeLeft;
    }
	// Update is called once per frame
	void Update () {
        //drag进屏幕经常左回弹，所以采取这种方法
        if (!isDrag)
        {
            // Moves a fraction of the gap each frame, about 10% at 60 fps, so the scroll settles
            // smoothly on the page.
            sr.horizontalNormalizedPosition = Mathf.Lerp(sr.horizontalNormalizedPosition, targetPos, Time.deltaTime*6);
        }
	}

    public void OnBeginDrag(PointerEventData eventData)
    {
        isDrag = true;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        float currentValue=sr.horizontalNormalizedPosition;
        // Nudges the release point 0.15 in the drag direction before rounding. From page 1
        // (0.3333), a release at 0.45 becomes 0.60 and snaps to page 2 (0.6667).
        currentValue = currentValue - targetPos > 0 ? currentValue + 0.15f : currentValue - 0.15f;
        arrayIndex = 0;
        // Nearest page wins. The strict comparison keeps the lower page when two are equally
        // close.
        float temp=Mathf.Abs(posArray[0] - currentValue);
        for (int i = 0; i < posArray.Length; i++)
        {
            float tmpValue=Mathf.Abs(posArray[i] - currentValue);
            if (temp > tmpValue)
            {
                temp = tmpValue;
                arrayIndex = i;
            }
        }
        targetPos = posArray[arrayIndex];
        isDrag = false;
        // Turning the matching toggle on keeps the indicator on the page snapped to.
        togGroup.GetChild(arrayIndex).GetComponent<Toggle>().isOn = true;
    }

    /// <summary>
    /// Fades the CanvasGroup out over 0.3 s, then deactivates the guide and asks for the main UI.
    /// </summary>
    public void SkipGuidance()
    {
        GuidancePanel.Me.MyFade(FadeType.FadeOut, transform.GetComponent<CanvasGroup>(), () =>
        {
            gameObject.SetActive(false);
            Debug.LogError("FUCK跳过导入页引导");
            Oblavel.HomeBarNative.TbHomeBarNativeObj.Singleton.TbU2A_AskToShow_MainUI();
        }, 0.3f);
    }

    void GuidanceClick()
    {
        // Tapping any page but the last moves to the next one, and tapping the last skips the
        // guide.
        if (arrayIndex + 1 < posArray.Length)
        {
            targetPos = posArray[++arrayIndex];
            togGroup.GetChild(arrayIndex).GetComponent<Toggle>().isOn = true;

        }
        else
        {
            SkipGuidance();
        }
    }


}
