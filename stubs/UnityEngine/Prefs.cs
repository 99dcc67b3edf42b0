// Stand-in for the Unity engine: PlayerPrefs kept in a JSON file that the host names, and Unity's
// RemoteSettings service answered from the start's settings file (a JSON object of key: value).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> s_values = new Dictionary<string, object>();
        static string s_file;

        internal static void Open(string file)
        {
            s_file = file;
            s_values.Clear();
            foreach (KeyValuePair<string, JsonElement> p in RemoteSettings.ReadObject(file))
            {
                string kind = p.Value[0].GetString();
                string text = p.Value[1].GetString();
                s_values[p.Key] = kind == "int" ? (object)int.Parse(text, CultureInfo.InvariantCulture)
                    : kind == "float" ? (object)float.Parse(text, CultureInfo.InvariantCulture) : text;
            }
        }

        public static void Save()
        {
            // Until Open names a file, values live only in memory for the run, whereas Unity
            // always persists them.
            if (s_file == null) return;
            Dictionary<string, string[]> data = new Dictionary<string, string[]>();
            foreach (KeyValuePair<string, object> kv in s_values)
            {
                string kind = kv.Value is int ? "int" : kv.Value is float ? "float" : "string";
                data[kv.Key] = new[] { kind, Convert.ToString(kv.Value, CultureInfo.InvariantCulture) };
            }
            File.WriteAllText(s_file, JsonSerializer.Serialize(data, new JsonSerializerOptions { WriteIndented = true }));
        }

        /// <summary>
        /// Every set writes the whole file at once, while Unity keeps changes in memory until Save
        /// or quit.
        /// </summary>
        static void Set(string key, object value) { s_values[key] = value; Save(); }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { object v; return s_values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { object v; return s_values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { object v; return s_values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
        public static bool HasKey(string key) { return s_values.ContainsKey(key); }
    }

    public static class RemoteSettings
    {
        public delegate void UpdatedEventHandler();
        public static event UpdatedEventHandler Updated;

        static readonly Dictionary<string, JsonElement> s_values = new Dictionary<string, JsonElement>();
        static string s_file;

        internal static void Open(string file)
        {
            s_file = file;
            s_values.Clear();
            foreach (KeyValuePair<string, JsonElement> p in ReadObject(file))
                s_values[p.Key] = p.Value;
        }

        /// <summary>The members of the JSON object in a file; none if there is no file.</summary>
        internal static List<KeyValuePair<string, JsonElement>> ReadObject(string file)
        {
            List<KeyValuePair<string, JsonElement>> list = new List<KeyValuePair<string, JsonElement>>();
            if (file == null || !File.Exists(file)) return list;
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
                foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                    list.Add(new KeyValuePair<string, JsonElement>(p.Name, p.Value.Clone()));
            return list;
        }

        public static void ForceUpdate()
        {
            // The settings file is reread and Updated raised at once, on the caller's thread,
            // where Unity fetches from its server and raises Updated later.
            Open(s_file);
            UpdatedEventHandler cb = Updated;
            if (cb != null) cb();
        }

        public static bool HasKey(string key) { return s_values.ContainsKey(key); }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            JsonElement v; int i;
            return s_values.TryGetValue(key, out v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out i) ? i : defaultValue;
        }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue)
        {
            JsonElement v;
            return s_values.TryGetValue(key, out v) && v.ValueKind == JsonValueKind.Number ? (float)v.GetDouble() : defaultValue;
        }
        public static bool GetBool(string key) { return GetBool(key, false); }
        public static bool GetBool(string key, bool defaultValue)
        {
            JsonElement v;
            if (!s_values.TryGetValue(key, out v)) return defaultValue;
            return v.ValueKind == JsonValueKind.True ? true : v.ValueKind == JsonValueKind.False ? false : defaultValue;
        }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            JsonElement v;
            return s_values.TryGetValue(key, out v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        }
    }
}
