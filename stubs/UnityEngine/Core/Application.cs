// Stand-in for Unity's Application: paths on this machine, platform (Android, as the build defines), log callback, Quit flag.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        static string s_PersistentDataPath;
        internal static bool s_Quitting;

        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        // Settable so that the Player and tests can point it at a folder of their own.
        public static string persistentDataPath
        {
            get
            {
                if (s_PersistentDataPath == null)
                {
                    s_PersistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), bundleIdentifier, "files");
                }
                Directory.CreateDirectory(s_PersistentDataPath);
                return s_PersistentDataPath;
            }
            set { s_PersistentDataPath = value; }
        }

        public static string dataPath
        {
            get { return Path.Combine(Path.GetDirectoryName(Path.GetFullPath(persistentDataPath).TrimEnd('/', '\\')), "data"); }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(dataPath, "StreamingAssets"); }
        }

        // Android, as the build defines; settable so that the Player and tests can play a Windows host (SteamVR).
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;

        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static string version
        {
            get { return "1.0"; }
        }

        public static string bundleIdentifier
        {
            get { return "com.oblavel.app"; }
        }

        public static int targetFrameRate { get; set; } = -1;

        public static void Quit()
        {
            s_Quitting = true;
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback callback = logMessageReceived;
            if (callback != null)
            {
                callback(condition, stackTrace, type);
            }
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11
    }
}
