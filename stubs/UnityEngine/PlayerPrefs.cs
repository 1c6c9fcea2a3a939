// Stand-in for Unity's UnityEngine.PlayerPrefs: kept in a file under
// Application.persistentDataPath, written on every change, so it outlives a run.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        static Store s_Store;
        static string s_File;

        static Store Data
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (s_Store == null || file != s_File)
                {
                    s_File = file;
                    s_Store = File.Exists(file) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(file)) : new Store();
                }
                return s_Store;
            }
        }

        public static void Save() { File.WriteAllText(s_File ?? Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"), JsonSerializer.Serialize(Data)); }

        static void Remove(string key)
        {
            Data.Ints.Remove(key);
            Data.Floats.Remove(key);
            Data.Strings.Remove(key);
        }

        public static bool HasKey(string key) { return Data.Ints.ContainsKey(key) || Data.Floats.ContainsKey(key) || Data.Strings.ContainsKey(key); }

        /// <summary>
        /// Each setter, like DeleteKey and DeleteAll, writes the whole file to disk at once.
        /// Unity's PlayerPrefs keeps changes in memory and writes them only on Save or when the
        /// application quits.
        /// </summary>
        public static void SetInt(string key, int value) { Remove(key); Data.Ints[key] = value; Save(); }
        public static int GetInt(string key, int defaultValue) { return Data.Ints.TryGetValue(key, out int v) ? v : defaultValue; }
        public static int GetInt(string key) { return GetInt(key, 0); }

        public static void SetFloat(string key, float value) { Remove(key); Data.Floats[key] = value; Save(); }
        public static float GetFloat(string key, float defaultValue) { return Data.Floats.TryGetValue(key, out float v) ? v : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }

        public static void SetString(string key, string value) { Remove(key); Data.Strings[key] = value; Save(); }
        public static string GetString(string key, string defaultValue) { return Data.Strings.TryGetValue(key, out string v) ? v : defaultValue; }
        public static string GetString(string key) { return GetString(key, string.Empty); }

        public static void DeleteKey(string key) { Remove(key); Save(); }
        public static void DeleteAll() { s_Store = new Store(); Save(); }
    }
}
