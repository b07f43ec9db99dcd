/*
 * Fades a CanvasGroup and shrinks a RectTransform in 0.1 steps on each UpdateProgress call,
 * wrapping alpha back to 1 below 0.2 and scale back to one below 0.8 on x; OnDisable removes
 * UpdateProgress from the global timer.
 */
using UnityEngine;

/// <summary>
/// UI效果 颜色缩放
/// 1 颜色越来越浅
/// 2 物体越来越小
/// </summary>
public class ColorScaleEffect : MonoBehaviour
{
    void OnEnable()
    {
        
    }

    void UpdateProgress()
    {
        CanvasGroup group = gameObject.GetComponent<CanvasGroup>();
        group.alpha -= 0.1f;
        if (group.alpha < 0.2f) group.alpha = 1;
        RectTransform trans = gameObject.GetComponent<RectTransform>();
        trans.localScale -= new UnityEngine.Vector3(0.1f, 0.1f, 0.1f);
        if (trans.localScale.x < 0.8f)
        {
            trans.localScale = UnityEngine.Vector3.one;
            group.alpha = 1;
        }
    }

    void OnDisable()
    {
        if (TSingletonX<UtilGlobalTimer>.Me != null)
        {
            TSingletonX<UtilGlobalTimer>.Me.RemoveTimer(UpdateProgress);
        }
    }
}
