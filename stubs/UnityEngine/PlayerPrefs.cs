// Stand-in for UnityEngine.PlayerPrefs: values kept in a JSON file in Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private sealed class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        private static Store s_Store;

        /// <summary>
        /// Unity keeps PlayerPrefs in a platform store, such as the registry on Windows, not in a
        /// JSON file under persistentDataPath as this stub does.
        /// </summary>
        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        /// <summary>The values, read from the file on first use.</summary>
        private static Store Values
        {
            get
            {
                if (s_Store == null)
                {
                    s_Store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
                }
                return s_Store;
            }
        }

        public static bool HasKey(string key)
        {
            return Values.Ints.ContainsKey(key) || Values.Strings.ContainsKey(key);
        }

        public static string GetString(string key, string defaultValue = "") { return Values.Strings.TryGetValue(key, out string value) ? value : defaultValue; }

        public static void SetInt(string key, int value)
        {
            Values.Strings.Remove(key);
            Values.Ints[key] = value;
            Save();
        }

        public static void SetString(string key, string value)
        {
            Values.Ints.Remove(key);
            Values.Strings[key] = value;
            Save();
        }

        public static void DeleteKey(string key)
        {
            Values.Ints.Remove(key);
            Values.Strings.Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            s_Store = new Store();
            Save();
        }

        /// <summary>Writes the values to the file (every change is also written at once).</summary>
        public static void Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }
}
