// Stand-in for Unity's Android bridge (AndroidJavaObject/Class): a device that prints each call and answers a default (or the answer set for that name).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject : IDisposable
    {
        readonly string m_ClassName;

        // What the device answers, by method or field name (set by the Player or a test); other calls answer a default.
        public static readonly Dictionary<string, object> Answers = new Dictionary<string, object>();

        internal AndroidJavaObject(string className, bool quiet)
        {
            m_ClassName = className;
        }

        public void Call(string methodName, params object[] args)
        {
            Invoke(methodName, args);
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            Invoke(methodName, args);
            return Answer<ReturnType>(methodName);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Invoke(methodName, args);
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            Invoke(methodName, args);
            return Answer<ReturnType>(methodName);
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            Console.Out.WriteLine("[native] " + m_ClassName + "." + fieldName);
            return Answer<FieldType>(fieldName);
        }

        /// <summary>
        /// Releases nothing, unlike Unity, whose Dispose frees the Java reference.
        /// </summary>
        public void Dispose()
        {
        }

        void Invoke(string methodName, object[] args)
        {
            List<string> shown = new List<string>();
            foreach (object arg in args ?? new object[] { null })
            {
                shown.Add(Show(arg));
            }
            Console.Out.WriteLine("[native] " + m_ClassName + "." + methodName + "(" + string.Join(", ", shown) + ")");
            // Each runnable argument runs here at once on the calling thread, whatever the method,
            // whereas Unity hands it to Java, which runs it when and where the Java code chooses.
            foreach (object arg in args ?? new object[0])
            {
                AndroidJavaRunnable runnable = arg as AndroidJavaRunnable;
                if (runnable != null)
                {
                    runnable();
                }
            }
        }

        static string Show(object arg)
        {
            if (arg == null)
            {
                return "null";
            }
            if (arg is string)
            {
                return "\"" + arg + "\"";
            }
            if (arg is AndroidJavaObject)
            {
                return ((AndroidJavaObject)arg).m_ClassName;
            }
            if (arg is AndroidJavaRunnable)
            {
                return "Runnable";
            }
            if (arg is bool)
            {
                return (bool)arg ? "true" : "false";
            }
            if (arg is IFormattable)
            {
                return ((IFormattable)arg).ToString(null, System.Globalization.CultureInfo.InvariantCulture);
            }
            return arg.ToString();
        }

        T Answer<T>(string member)
        {
            object answer;
            if (Answers.TryGetValue(member, out answer) && answer is T)
            {
                return (T)answer;
            }
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                return (T)(object)new AndroidJavaObject(m_ClassName + "." + member, true);
            }
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        /// <summary>
        /// Any class name is accepted, while Unity throws when the Java class cannot be found.
        /// </summary>
        public AndroidJavaClass(string className)
            : base(className, true)
        {
        }
    }
}
