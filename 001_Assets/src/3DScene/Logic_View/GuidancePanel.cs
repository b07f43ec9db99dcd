// The guidance panel: its children are the guidance steps shown over the 3D scene; the guidance is over when no step is showing.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// FadeOut is the only value, and MyFade's fade always ends at alpha 0.
/// </summary>
public enum FadeType
{
    FadeOut,
}

public class GuidancePanel : PanelBase
{
    public static GuidancePanel Me;

    public override void Awake()
    {
        Me = this;
    }

    public override void OnDestroy()
    {
        if (Me == this)
        {
            Me = null;
        }
    }

    /// <summary>
    /// True when no direct child step is active (activeSelf), and also when the panel has no
    /// children, so an empty panel counts as finished.
    /// </summary>
    public bool IsGuidanceFinishBy3DScene
    {
        get
        {
            foreach (Transform step in transform)
            {
                if (step.gameObject.activeSelf)
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// An index at or past childCount does nothing; otherwise the child at that sibling index is
    /// activated.
    /// </summary>
    public void ShowGuidanceByIndex(int index, Transform target = null)
    {
        if (index < transform.childCount)
        {
            transform.GetChild(index).gameObject.SetActive(true);
        }
    }

    public void HideGuidanceByIndex(int index, Transform target = null)
    {
        if (index < transform.childCount)
        {
            transform.GetChild(index).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Hides every step, which leaves IsGuidanceFinishBy3DScene true until a step is shown again.
    /// </summary>
    public void InitDate()
    {
        foreach (Transform step in transform)
        {
            step.gameObject.SetActive(false);
        }
    }

    public void MyFade(FadeType fadeType, CanvasGroup group, Action onFinished, float duration)
    {
        StartCoroutine(Fade(group, 0f, onFinished, duration));
    }

    /// <summary>
    /// Lerps alpha from its starting value to toAlpha over duration seconds of frame time, e.g.
    /// from 1 over 0.5 s the alpha is 0.5 once 0.25 s have passed; a duration of 0 or less skips
    /// the loop.
    /// </summary>
    private IEnumerator Fade(CanvasGroup group, float toAlpha, Action onFinished, float duration)
    {
        float fromAlpha = group.alpha;
        for (float t = 0f; t < duration; t += Time.deltaTime)
        {
            group.alpha = Mathf.Lerp(fromAlpha, toAlpha, t / duration);
            yield return null;
        }
        // The last frame's t/duration stays below 1, so the exact end value is set here before
        // onFinished is called, if one was given.
        group.alpha = toAlpha;
        if (null != onFinished)
        {
            onFinished();
        }
    }
}
