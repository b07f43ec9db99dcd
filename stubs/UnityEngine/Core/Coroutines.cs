// Stand-in for Unity's coroutine scheduler and Invoke timers (driven by EngineLoop.Step).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal sealed class InvokeTimer
    {
        public MonoBehaviour Owner;
        public string MethodName;
        public float At;
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> s_All = new List<Coroutine>();
        static readonly List<InvokeTimer> s_Timers = new List<InvokeTimer>();

        internal static void Clear()
        {
            s_All.Clear();
            s_Timers.Clear();
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            // A null routine makes this return null with nothing logged, whereas Unity's
            // StartCoroutine throws a NullReferenceException for a null routine.
            if (routine == null)
            {
                return null;
            }
            if (!Object.IsAlive(owner) || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine();
            c.m_Owner = owner;
            c.m_Routine = routine;
            owner.m_Coroutines.Add(c);
            s_All.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            while (true)
            {
                if (c.m_Done)
                {
                    return;
                }
                bool more;
                try
                {
                    more = c.m_Routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c, true);
                    return;
                }
                if (c.m_Done)
                {
                    return;
                }
                if (!more)
                {
                    Finish(c, true);
                    return;
                }
                object y = c.m_Routine.Current;
                c.m_Waiting = y;
                c.m_YieldFrame = Time.frameCount;
                // Waiting coroutines resume in the order they yielded (a coroutine started by another yields first).
                s_All.Remove(c);
                s_All.Add(c);
                if (y is Coroutine child)
                {
                    if (child.m_Done)
                    {
                        continue;
                    }
                    return;
                }
                if (y is CustomYieldInstruction custom)
                {
                    if (!custom.keepWaiting)
                    {
                        continue;
                    }
                    return;
                }
                if (y is IEnumerator nested)
                {
                    Coroutine sub = new Coroutine();
                    sub.m_Owner = c.m_Owner;
                    sub.m_Routine = nested;
                    c.m_Owner.m_Coroutines.Add(sub);
                    s_All.Add(sub);
                    Advance(sub);
                    if (sub.m_Done)
                    {
                        continue;
                    }
                    c.m_Waiting = sub;
                    return;
                }
                if (y is WaitForSeconds wait)
                {
                    c.m_ResumeAt = Time.time + wait.m_Seconds;
                }
                return;
            }
        }

        static void Finish(Coroutine c, bool resumeWaiters)
        {
            c.m_Done = true;
            s_All.Remove(c);
            if (c.m_Owner != null)
            {
                c.m_Owner.m_Coroutines.Remove(c);
            }
            if (!resumeWaiters)
            {
                return;
            }
            foreach (Coroutine w in s_All.ToArray())
            {
                if (!w.m_Done && ReferenceEquals(w.m_Waiting, c))
                {
                    w.m_Waiting = null;
                    Advance(w);
                }
            }
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            object y = c.m_Waiting;
            if (y is WaitForEndOfFrame)
            {
                return endOfFrame;
            }
            if (endOfFrame)
            {
                return false;
            }
            if (y is Coroutine)
            {
                return false;
            }
            if (y is CustomYieldInstruction custom)
            {
                return !custom.keepWaiting;
            }
            if (c.m_YieldFrame >= Time.frameCount)
            {
                return false;
            }
            if (y is IEngineWaitable waitable)
            {
                return waitable.IsDone;
            }
            if (y is WaitForSeconds)
            {
                return Time.time >= c.m_ResumeAt;
            }
            return true;
        }

        internal static void RunPhase(bool endOfFrame)
        {
            foreach (Coroutine c in s_All.ToArray())
            {
                if (c.m_Done)
                {
                    continue;
                }
                if (!Object.IsAlive(c.m_Owner))
                {
                    Finish(c, false);
                    continue;
                }
                if (Ready(c, endOfFrame))
                {
                    c.m_Waiting = null;
                    Advance(c);
                }
            }
        }

        internal static void Stop(MonoBehaviour owner, Coroutine routine)
        {
            if (routine != null && routine.m_Owner == owner && !routine.m_Done)
            {
                Finish(routine, false);
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in owner.m_Coroutines.ToArray())
            {
                Finish(c, false);
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string methodName, float time)
        {
            InvokeTimer t = new InvokeTimer();
            t.Owner = owner;
            t.MethodName = methodName;
            t.At = Time.time + time;
            owner.m_Invokes.Add(t);
            s_Timers.Add(t);
        }

        internal static void RunInvokes()
        {
            foreach (InvokeTimer t in s_Timers.ToArray())
            {
                if (!Object.IsAlive(t.Owner) || !t.Owner.m_Invokes.Contains(t))
                {
                    s_Timers.Remove(t);
                    continue;
                }
                if (Time.time < t.At)
                {
                    continue;
                }
                s_Timers.Remove(t);
                t.Owner.m_Invokes.Remove(t);
                MethodInfo m = Lifecycle.FindMethod(t.Owner.GetType(), t.MethodName, 0);
                if (m == null)
                {
                    Debug.LogError("Trying to Invoke method: " + t.Owner.GetType().Name + "." + t.MethodName + " couldn't be called.");
                    continue;
                }
                Lifecycle.Call(t.Owner, m, null);
            }
        }
    }
}
