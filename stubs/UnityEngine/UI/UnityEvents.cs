// Stand-in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvent listeners, invoked for real.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        // Persistent calls are what a scene would hold (target object, method name, argument).
        private List<(Object target, string method, object argument)> persistentCalls = new List<(Object, string, object)>();

        public int GetPersistentEventCount()
        {
            return persistentCalls.Count;
        }

        public Object GetPersistentTarget(int index)
        {
            return persistentCalls[index].target;
        }

        public void AddPersistentListener(Object target, string methodName, object argument = null)
        {
            persistentCalls.Add((target, methodName, argument));
        }

        protected void InvokePersistent(object[] args)
        {
            foreach (var call in persistentCalls.ToArray())
            {
                if (call.target == null)
                {
                    continue;
                }
                object[] callArgs = call.argument != null ? new[] { call.argument } : args;
                MethodInfo method = null;
                // This takes the first method with a matching name and parameter count, whatever
                // its parameter types, while Unity also matches the argument types when it
                // resolves a persistent call.
                foreach (MethodInfo m in call.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (m.Name == call.method && m.GetParameters().Length == callArgs.Length)
                    {
                        method = m;
                        break;
                    }
                }
                method?.Invoke(call.target, callArgs);
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            listeners.Remove(call);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        public void Invoke()
        {
            InvokePersistent(new object[0]);
            foreach (UnityAction call in listeners.ToArray())
            {
                call();
            }
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            listeners.Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            listeners.Remove(call);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            foreach (UnityAction<T0> call in listeners.ToArray())
            {
                call(arg0);
            }
        }
    }
}
