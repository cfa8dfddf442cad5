// Stand-in for UnityEngine (the Unity engine): PlayerPrefs, kept in playerprefs.json under persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        internal sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();

            internal void Remove(string key)
            {
                ints.Remove(key);
                floats.Remove(key);
                strings.Remove(key);
            }
        }

        internal static string s_Path;
        static Store s_Store;

        // Reloaded whenever persistentDataPath points somewhere else.
        static Store Data
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "playerprefs.json");
                if (path != s_Path)
                {
                    s_Path = path;
                    s_Store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) : new Store();
                }
                return s_Store;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) { return Data.ints.TryGetValue(key, out int v) ? v : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return Data.floats.TryGetValue(key, out float v) ? v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Data.strings.TryGetValue(key, out string v) ? v : defaultValue; }

        public static void SetInt(string key, int value)
        {
            Data.Remove(key);
            s_Store.ints[key] = value;
            // Every set and delete writes the file at once; Unity keeps changes in memory until
            // Save is called or the application quits.
            Save();
        }

        public static void SetFloat(string key, float value)
        {
            Data.Remove(key);
            s_Store.floats[key] = value;
            Save();
        }

        public static void DeleteKey(string key)
        {
            Data.Remove(key);
            Save();
        }

        public static void Save()
        {
            Store s = Data;
            File.WriteAllText(s_Path, JsonSerializer.Serialize(s));
        }
    }
}
