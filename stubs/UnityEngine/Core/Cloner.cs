// Stand-in for Unity's Instantiate: deep copy of a GameObject hierarchy (serialized fields, references remapped).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Instantiate(Object original, Vector3 position, Quaternion rotation, bool setPose)
        {
            if (!Object.IsAlive(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            if (!EngineLoop.OnMainThread("Instantiate"))
            {
                return null;
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Dictionary<object, object> plain = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                Object copy = (Object)CopyObject(original, plain);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<GameObject> sources = Lifecycle.Subtree(source);
            foreach (GameObject src in sources)
            {
                GameObject dst = new GameObject(src.name, src.transform.GetType(), false);
                dst.m_ActiveSelf = src.m_ActiveSelf;
                dst.tag = src.tag;
                dst.layer = src.layer;
                map[src] = dst;
                map[src.transform] = dst.transform;
                foreach (Component c in src.m_Components)
                {
                    if (c is Transform || c.m_Destroyed)
                    {
                        continue;
                    }
                    Component copy = (Component)NewInstance(c.GetType());
                    copy.m_GameObject = dst;
                    dst.m_Components.Add(copy);
                    map[c] = copy;
                }
            }
            foreach (GameObject src in sources)
            {
                GameObject dst = (GameObject)map[src];
                foreach (Component c in src.m_Components)
                {
                    if (!c.m_Destroyed)
                    {
                        CopyFields(c, map[c], map);
                    }
                }
                Transform st = src.transform;
                Transform dt = dst.transform;
                dt.CopyPoseFrom(st);
                if (st != source.transform)
                {
                    Transform dp = (Transform)map[st.m_Parent];
                    dt.m_Parent = dp;
                    dp.m_Children.Add(dt);
                }
            }

            GameObject root = (GameObject)map[source];
            root.name = source.name + "(Clone)";
            foreach (GameObject src in sources)
            {
                GameObject dst = (GameObject)map[src];
                EngineLoop.Register(dst);
                if (dst.transform.m_Parent != null)
                {
                    EngineLoop.RootChanged(dst.transform);
                }
                foreach (Component c in dst.m_Components)
                {
                    if (c is MonoBehaviour mb)
                    {
                        EngineLoop.RegisterBehaviour(mb);
                    }
                }
            }
            Transform rt = root.transform;
            if (setPose)
            {
                rt.position = position;
                rt.rotation = rotation;
            }
            else
            {
                Transform st = source.transform;
                rt.position = st.position;
                rt.rotation = st.rotation;
                rt.localScale = st.lossyScale;
            }
            if (root.activeInHierarchy)
            {
                Lifecycle.HierarchyActiveChanged(root, true);
            }
            return original is GameObject ? (Object)root : (Object)map[original];
        }

        static object NewInstance(Type type)
        {
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(type);
            }
        }

        static bool IsEngineType(Type t)
        {
            return t.Assembly == typeof(Object).Assembly;
        }

        // Engine stand-in types copy all their state; the app's types copy what Unity serializes.
        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
            {
                return false;
            }
            if (IsEngineType(f.DeclaringType))
            {
                return true;
            }
            return !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform))
                {
                    if (t == typeof(Behaviour))
                    {
                        ((Behaviour)to).m_Enabled = ((Behaviour)from).m_Enabled;
                    }
                    continue;
                }
                foreach (FieldInfo f in t.GetFields(Flags))
                {
                    if (!IsSerialized(f))
                    {
                        continue;
                    }
                    object value = f.GetValue(from);
                    if (TryCopyValue(value, f.FieldType, IsEngineType(f.DeclaringType), map, out object copy))
                    {
                        f.SetValue(to, copy);
                    }
                }
            }
        }

        static bool TryCopyValue(object value, Type declared, bool engineField, Dictionary<object, object> map, out object copy)
        {
            copy = value;
            if (value == null)
            {
                return true;
            }
            Type type = value.GetType();
            if (value is Delegate)
            {
                return false;
            }
            if (engineField && type.IsValueType && !type.IsPrimitive && !type.IsEnum)
            {
                // a struct of the engine's state (a UnityEvent's persistent call) has its references remapped too
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (TryCopyValue(f.GetValue(value), f.FieldType, true, map, out object field))
                    {
                        f.SetValue(copy, field);
                    }
                }
                return true;
            }
            // Here a struct field of the app is copied whole, even without [Serializable], and
            // references inside it are not remapped; Unity copies only serializable structs and
            // remaps the scene references in them.
            if (type.IsPrimitive || type.IsEnum || value is string || type.IsValueType || type.IsPointer)
            {
                return true;
            }
            if (map.TryGetValue(value, out object mapped))
            {
                copy = mapped;
                return true;
            }
            if (value is Object)
            {
                return true;
            }
            if (value is Array array)
            {
                Array result = Array.CreateInstance(type.GetElementType(), array.Length);
                map[value] = result;
                for (int i = 0; i < array.Length; i++)
                {
                    if (TryCopyValue(array.GetValue(i), type.GetElementType(), engineField, map, out object item))
                    {
                        result.SetValue(item, i);
                    }
                }
                copy = result;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                map[value] = list;
                Type element = type.GetGenericArguments()[0];
                foreach (object item in (IList)value)
                {
                    if (TryCopyValue(item, element, engineField, map, out object itemCopy))
                    {
                        list.Add(itemCopy);
                    }
                }
                copy = list;
                return true;
            }
            if (engineField && value is IDictionary dict)
            {
                IDictionary result = (IDictionary)NewInstance(type);
                map[value] = result;
                foreach (DictionaryEntry e in dict)
                {
                    if (TryCopyValue(e.Value, typeof(object), true, map, out object v))
                    {
                        result[e.Key] = v;
                    }
                }
                copy = result;
                return true;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) || IsEngineType(type))
            {
                object result = NewInstance(type);
                // The map makes every field that shared one [Serializable] instance share its
                // copy, and a cycle ends here; Unity serializes such a class inline, so after
                // Instantiate each field holds its own copy.
                map[value] = result;
                CopyPlain(value, result, map);
                copy = result;
                return true;
            }
            return engineField;
        }

        static void CopyPlain(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Flags))
                {
                    if (!IsSerialized(f))
                    {
                        continue;
                    }
                    if (TryCopyValue(f.GetValue(from), f.FieldType, IsEngineType(f.DeclaringType), map, out object copy))
                    {
                        f.SetValue(to, copy);
                    }
                }
            }
        }

        static object CopyObject(Object original, Dictionary<object, object> map)
        {
            Object copy = (Object)NewInstance(original.GetType());
            map[original] = copy;
            CopyPlain(original, copy, map);
            return copy;
        }
    }
}
