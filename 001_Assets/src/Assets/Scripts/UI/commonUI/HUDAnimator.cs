/*
 * Fades and slides the row of HUD buttons under the HudBtn child in or out. ShowOrHide flips load
 * (true means hidden) and puts color and move on the global timer with zero delay. On each tick,
 * color steps the CanvasGroup alpha by 0.1 and move shifts every button halfway toward its goal x.
 * When alpha reaches 0 or 1, color removes both timers and sets isComplete, which lets ShowOrHide
 * run again.
 */
using UnityEngine;
using System.Collections.Generic;
public class HUDAnimator : MonoBehaviour {
    public static HUDAnimator Me; //我自己  
    private GameObject hudBtn; 
    /// <summary>
    /// Maps each button to the x it slides to when shown; after ScaleHudBtn it is the same
    /// dictionary object as Scene3D.Me.m_hud_btn.
    /// </summary>
    private Dictionary<Transform, float> m_hud_btn = new Dictionary<Transform, float>();
    public bool load = true; //布局隐藏、显示    
    /// <summary>
    /// Makes ShowOrHide ignore calls while a fade is still running.
    /// </summary>
    bool isComplete = true; //是否加载完   
    void Start () {
        Me = this;
        GameObject hud = CoreUtility.findGameObject(this.gameObject, "Hud");
        hudBtn = CoreUtility.findGameObject(this.gameObject, "HudBtn"); 
        if (null != hud)
        {
            HUDDrag drag = hud.GetComponent<HUDDrag>();
            if(null != drag)
               GameObject.DestroyImmediate(drag);
        }
        ScaleHudBtn(); 
    }
    public void ScaleHudBtn( )
    {
        m_hud_btn.Clear();
        if (null == hudBtn) return;
        load = true;
        m_hud_btn = Scene3D.Me.m_hud_btn;   
        // Starts hidden, matching load = true: alpha 0 and every child's x set to 0.
        hudBtn.GetComponent<CanvasGroup>().alpha = 0;
        if (hudBtn.GetComponent<CanvasGroup>().alpha == 0)
        {
            foreach (Transform trans in hudBtn.transform)
            {
                trans.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, trans.GetComponent<RectTransform>().anchoredPosition.y, 0);
            }
        }
    }
    public void ShowOrHide()
    { 
        if (!isComplete) return;
        isComplete = false;
        UtilToolFunction.CloseExtent(false); //关闭所有布局UI  
        load = !load;
        if (null != TSingletonX<UtilGlobalTimer>.Me)
        { 
            // The layout group is turned off so it does not override the anchoredPosition changes
            // made by move.
            hudBtn.GetComponent<UnityEngine.UI.HorizontalLayoutGroup>().enabled = false; //禁用强制居中 
            TSingletonX<UtilGlobalTimer>.Me.AddTimer(0, color);
            TSingletonX<UtilGlobalTimer>.Me.AddTimer(0, move); 
        }
    }
    //更新移动位置  
    void move()
    {
        if (load)
        {
            foreach (KeyValuePair<Transform, float> kv in m_hud_btn)
            {
                if (kv.Key != null)
                {
                    // Hiding halves x each tick toward 0, e.g. 200, 100, 50.
                    kv.Key.GetComponent<RectTransform>().anchoredPosition = new Vector2(kv.Key.GetComponent<RectTransform>().anchoredPosition.x - kv.Key.GetComponent<RectTransform>().anchoredPosition.x / 2,
                                                                                                     kv.Key.GetComponent<RectTransform>().anchoredPosition.y);
                }
            }
        }
        else
        {
            foreach (KeyValuePair<Transform, float> kv in m_hud_btn)
            {
                if (kv.Key != null)
                {
                    // Showing closes half the gap to the stored x, e.g. from 0 toward 200 gives
                    // 100, 150, 175.
                    kv.Key.GetComponent<RectTransform>().anchoredPosition = new Vector2(kv.Key.GetComponent<RectTransform>().anchoredPosition.x + (kv.Value - kv.Key.GetComponent<RectTransform>().anchoredPosition.x) / 2,
                                                                                                     kv.Key.GetComponent<RectTransform>().anchoredPosition.y);
                }
            }
        }
    }
    //更新透明度
    void color()
    {
        if (load)
        {
            hudBtn.GetComponent<CanvasGroup>().alpha -= 0.1f;
            // At exactly alpha 0, the buttons are snapped to x 0 so the next show starts from
            // there.
            if (hudBtn.GetComponent<CanvasGroup>().alpha == 0)
            {
                foreach (Transform trans in hudBtn.transform)
                {
                    trans.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, trans.GetComponent<RectTransform>().anchoredPosition.y, 0);
                }
            }
        }
        else
        {
            hudBtn.GetComponent<CanvasGroup>().alpha += 0.1f;
        }
        // Stopping here also stops move, so the slide lasts as many ticks as the fade, about ten.
        if (hudBtn.GetComponent<CanvasGroup>().alpha <= 0 || hudBtn.GetComponent<CanvasGroup>().alpha >= 1)
        {
            hudBtn.GetComponent<UnityEngine.UI.HorizontalLayoutGroup>().enabled = false;
            TSingletonX<UtilGlobalTimer>.Me.RemoveTimer(color); //停止计时器
            TSingletonX<UtilGlobalTimer>.Me.RemoveTimer(move);//停止计时器
            isComplete = true; //移动完了
        }
    }
}
