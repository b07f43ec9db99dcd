// Stand-in for Unity's MonoBehaviour: coroutines, Invoke timers, print.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_Started;
        internal bool m_OnEnableSent;
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();
        internal readonly List<InvokeTimer> m_Invokes = new List<InvokeTimer>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Coroutines.Start(this, routine);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            IEnumerator routine = Lifecycle.CallForEnumerator(this, methodName, null);
            return routine == null ? null : Coroutines.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Coroutines.Stop(this, routine);
        }

        public void StopAllCoroutines()
        {
            Coroutines.StopAll(this);
        }

        public void Invoke(string methodName, float time)
        {
            Coroutines.AddInvoke(this, methodName, time);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }
}
