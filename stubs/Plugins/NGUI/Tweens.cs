// Stand-in for NGUI's tweens (UITweener, TweenPosition, TweenScale, TweenTransform): advanced by the frame loop's Update; at the end they land on the target and run onFinished.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Method
    {
        Linear,
        EaseIn,
        EaseOut
    }

    /// <summary>
    /// Only Once exists here, so every tween stops and runs onFinished at its end; NGUI also offers
    /// Loop and PingPong.
    /// </summary>
    public enum Style
    {
        Once
    }

    public Method method = Method.Linear;
    public Style style = Style.Once;
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    float m_Factor;
    int m_Direction = 1;
    bool m_Started;

    void Update()
    {
        if (!m_Started)
        {
            m_Started = true;
            OnStart();
        }
        // This stub advances by scaled Time.deltaTime, so the time scale changes the pace; NGUI
        // tweens ignore the time scale by default.
        m_Factor += (duration > 0f ? Time.deltaTime / duration : 1f) * m_Direction;
        if ((m_Direction > 0 && m_Factor >= 1f) || (m_Direction < 0 && m_Factor <= 0f))
        {
            m_Factor = Mathf.Clamp01(m_Factor);
            Sample(m_Factor);
            enabled = false;
            EventDelegate.Execute(onFinished);
        }
        else
        {
            Sample(m_Factor);
        }
    }

    public void Play()
    {
        Play(true);
    }

    public void Play(bool forward)
    {
        m_Direction = forward ? 1 : -1;
        if (!enabled)
        {
            m_Started = false;
            enabled = true;
        }
    }

    public void PlayForward()
    {
        Play(true);
    }

    public void ResetToBeginning()
    {
        m_Started = false;
        m_Factor = m_Direction < 0 ? 1f : 0f;
        OnStart();
        Sample(m_Factor);
    }

    public void AddOnFinished(EventDelegate.Callback callback)
    {
        EventDelegate.Add(onFinished, callback);
    }

    protected static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp == null)
        {
            comp = go.AddComponent<T>();
        }
        comp.style = Style.Once;
        comp.duration = duration;
        comp.m_Factor = 0f;
        comp.m_Direction = 1;
        comp.m_Started = false;
        comp.enabled = true;
        return comp;
    }

    protected void Finish()
    {
        if (duration <= 0f)
        {
            Sample(1f);
            enabled = false;
        }
    }

    void Sample(float factor)
    {
        float f = factor;
        if (method == Method.EaseIn)
        {
            f = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - f));
        }
        else if (method == Method.EaseOut)
        {
            f = Mathf.Sin(0.5f * Mathf.PI * f);
        }
        OnUpdate(f);
    }

    protected virtual void OnStart()
    {
    }

    protected abstract void OnUpdate(float factor);
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition comp = Begin<TweenPosition>(go, duration);
        comp.from = go.transform.localPosition;
        comp.to = pos;
        comp.Finish();
        return comp;
    }

    protected override void OnUpdate(float factor)
    {
        transform.localPosition = Vector3.Lerp(from, to, factor);
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void OnUpdate(float factor)
    {
        transform.localScale = Vector3.Lerp(from, to, factor);
    }
}

public class TweenTransform : UITweener
{
    public Transform from;
    public Transform to;

    Vector3 m_StartPosition;
    Quaternion m_StartRotation;
    Vector3 m_StartScale;

    protected override void OnStart()
    {
        Transform start = from != null ? from : transform;
        m_StartPosition = start.position;
        m_StartRotation = start.rotation;
        m_StartScale = start.localScale;
    }

    protected override void OnUpdate(float factor)
    {
        if (to == null)
        {
            return;
        }
        transform.position = Vector3.Lerp(m_StartPosition, to.position, factor);
        transform.rotation = Quaternion.Slerp(m_StartRotation, to.rotation, factor);
        transform.localScale = Vector3.Lerp(m_StartScale, to.localScale, factor);
    }
}
