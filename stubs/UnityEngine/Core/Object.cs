// Stand-in for Unity's Object: identity, name, destroyed-means-null comparison, Destroy/Instantiate/Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId = 1;
        readonly int m_InstanceId = s_NextId++;
        string m_Name = "";
        internal bool m_Destroyed;

        public string name
        {
            get { return NameCore; }
            set { NameCore = value; }
        }

        internal virtual string NameCore
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null && !(other is Object))
            {
                return false;
            }
            return this == o;
        }

        public override int GetHashCode()
        {
            return m_InstanceId;
        }

        internal static bool IsAlive(Object o)
        {
            return !ReferenceEquals(o, null) && !o.m_Destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !IsAlive(a);
            bool bNull = !IsAlive(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return IsAlive(o);
        }

        public static void Destroy(Object obj)
        {
            EngineLoop.ScheduleDestroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            EngineLoop.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            EngineLoop.DestroyNow(obj);
        }

        /// <summary>
        /// allowDestroyingAssets is ignored, so assets are destroyed either way, whereas Unity
        /// refuses to destroy an asset unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            EngineLoop.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            EngineLoop.MarkDontDestroyOnLoad(target);
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original, Vector3.zero, Quaternion.identity, false);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Instantiate(original, Vector3.zero, Quaternion.identity, false);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Instantiate(original, position, rotation, true);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            Object[] found = EngineLoop.FindObjects(type, true);
            return found.Length > 0 ? found[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            Object[] found = EngineLoop.FindObjects(typeof(T), false);
            T[] result = new T[found.Length];
            Array.Copy(found, result, found.Length);
            return result;
        }
    }
}
