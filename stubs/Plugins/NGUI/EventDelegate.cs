// Stand-in for NGUI's EventDelegate: lists of callbacks that NGUI components run (popup change, tween finished).
using System.Collections.Generic;

public class EventDelegate
{
    public delegate void Callback();

    readonly Callback m_Callback;

    EventDelegate(Callback callback)
    {
        m_Callback = callback;
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        if (list == null || callback == null)
        {
            return null;
        }
        foreach (EventDelegate d in list)
        {
            if (d.m_Callback == callback)
            {
                return d;
            }
        }
        EventDelegate added = new EventDelegate(callback);
        list.Add(added);
        return added;
    }

    public static bool Remove(List<EventDelegate> list, Callback callback)
    {
        if (list == null)
        {
            return false;
        }
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].m_Callback == callback)
            {
                list.RemoveAt(i);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// NGUI's Execute is public; here it is internal to this assembly.
    /// </summary>
    internal static void Execute(List<EventDelegate> list)
    {
        if (list == null)
        {
            return;
        }
        foreach (EventDelegate d in list.ToArray())
        {
            d.m_Callback();
        }
    }
}
