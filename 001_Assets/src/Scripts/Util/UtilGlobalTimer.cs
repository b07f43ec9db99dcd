// The app's global timer: Tick (called each frame by UIManagerController.Update) fires the callbacks whose time has come.
using System.Collections.Generic;
using UnityEngine;

public class UtilGlobalTimer : TSingletonX<UtilGlobalTimer>
{
    private List<UtilTimer> m_timers = new List<UtilTimer>();

    public void AddTimer(float interval, UtilTimer.OnTimerCallback callback)
    {
        // The first call is due one interval after Time.time, not at once.
        m_timers.Add(new UtilTimer(interval, false, callback, Time.time));
    }

    public void AddOnceTimer(float delay, UtilTimer.OnTimerCallback callback)
    {
        m_timers.Add(new UtilTimer(delay, true, callback, Time.time));
    }

    public void RemoveTimer(UtilTimer.OnTimerCallback callback)
    {
        // Removes every timer with this callback, whether it repeats or runs once.
        m_timers.RemoveAll(t => t.callback == callback);
    }

    public void Tick()
    {
        float now = Time.time;
        // Iterates over a copy so callbacks can add or remove timers. The Contains check skips
        // timers removed earlier in this same tick.
        foreach (UtilTimer timer in m_timers.ToArray())
        {
            if (!m_timers.Contains(timer) || now < timer.nextTime)
            {
                continue;
            }
            if (timer.once)
            {
                // A one-shot timer is removed before its callback runs, so the callback can add
                // itself again.
                m_timers.Remove(timer);
            }
            else
            {
                // The next due time counts from this tick, so a late frame shifts later calls:
                // with interval 1, a check at 2.05 makes it next due at 3.05.
                timer.nextTime = now + timer.interval;
            }
            timer.callback();
        }
    }

    public void Clear()
    {
        m_timers.Clear();
    }
}
