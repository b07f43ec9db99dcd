// Stand-in for Unity's PlayerPrefs: string values kept in a JSON file under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        internal static string s_LoadedFrom;
        static Dictionary<string, string> s_Values = new Dictionary<string, string>();

        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); }
        }

        static Dictionary<string, string> Values
        {
            get
            {
                string path = FilePath;
                // Reloads when Application.persistentDataPath changes, unlike Unity, whose stored
                // values do not follow that path.
                if (s_LoadedFrom != path)
                {
                    s_LoadedFrom = path;
                    s_Values = File.Exists(path)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>()
                        : new Dictionary<string, string>();
                }
                return s_Values;
            }
        }

        public static string GetString(string key)
        {
            string value;
            return Values.TryGetValue(key, out value) ? value : "";
        }

        public static string GetString(string key, string defaultValue)
        {
            string value;
            return Values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            // Saves at once, unlike Unity, which writes on PlayerPrefs.Save or quit.
            Save();
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
            Save();
        }

        static void Save()
        {
            // Written whole and then renamed, so that another process of the app never reads a half-written file.
            string temp = FilePath + "." + System.Guid.NewGuid().ToString("N");
            File.WriteAllText(temp, JsonSerializer.Serialize(s_Values));
            File.Move(temp, FilePath, true);
        }
    }
}
