// Stand-in for Unity's UnityEngine.Serialization and UnityEngine.Profiling namespaces (imported by the scripts).
using System;

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName)
        {
        }
    }
}

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
    }
}
