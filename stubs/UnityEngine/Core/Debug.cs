// Stand-in for Unity's Debug: log lines to the console ("[Log] ...", "[Warning] ...", "[Error] ...").
using System;

namespace UnityEngine
{
    public static class Debug
    {

        public static void Log(object message)
        {
            Write(LogType.Log, message);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            Write(LogType.Error, string.Format(format, args));
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.GetType().FullName + ": " + exception.Message, exception.StackTrace);
        }

        /// <summary>
        /// Nothing is drawn here; Unity draws the ray as a line in the Scene view for the given
        /// duration.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
        {
        }

        static void Write(LogType type, object message, string stackTrace = "")
        {
            string text = message == null ? "Null" : message.ToString();
            string prefix = type == LogType.Log ? "[Log] " : type == LogType.Warning ? "[Warning] " : "[Error] ";
            lock (Console.Out)
            {
                Console.Out.WriteLine(prefix + text);
            }
            // Unity's logMessageReceived is raised on the main thread only.
            if (EngineLoop.IsMainThread)
            {
                Application.RaiseLog(text, stackTrace ?? "", type);
            }
        }
    }

    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }
}
