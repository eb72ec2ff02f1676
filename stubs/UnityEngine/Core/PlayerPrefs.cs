// Stand-in for UnityEngine.PlayerPrefs (engine host, not rebuilt): values really persist, in the file
// PlayerPrefs.json under Application.persistentDataPath, written on Save() and when the app quits.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using Stubs;

namespace UnityEngine
{
    /// <summary>
    /// DeleteKey and DeleteAll are not offered here, unlike Unity's PlayerPrefs.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string[]> values;

        /// <summary>
        /// An engine reset drops the in-memory values, so anything set but not saved is lost and
        /// the next read reloads the file.
        /// </summary>
        static PlayerPrefs() { Engine.OnReset += () => values = null; }

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, string[]> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string[]>();
                return values;
            }
        }

        static string Get(string key, string type)
        {
            string[] v;
            return Values.TryGetValue(key, out v) && v[0] == type ? v[1] : null;
        }

        public static void SetInt(string key, int value) { Values[key] = new[] { "int", value.ToString(CultureInfo.InvariantCulture) }; }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string v = Get(key, "int");
            return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
        }

        public static void SetFloat(string key, float value) { Values[key] = new[] { "float", value.ToString("R", CultureInfo.InvariantCulture) }; }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            string v = Get(key, "float");
            return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture);
        }

        public static void SetString(string key, string value) { Values[key] = new[] { "string", value ?? "" }; }

        public static string GetString(string key, string defaultValue = "") { return Get(key, "string") ?? defaultValue; }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }
    }
}
