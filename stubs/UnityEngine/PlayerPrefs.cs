// Stand-in for UnityEngine.PlayerPrefs: small saved settings, kept in PlayerPrefs.json in
// Application.persistentDataPath (loaded on first use, written on Save and on each Set/Delete).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private const string kFileName = "PlayerPrefs.json";
        private static readonly object s_Lock = new object();
        private static Dictionary<string, object> s_Values;
        private static string s_LoadedFrom;

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            object v = Get(key);
            return v is int ? (int)v : defaultValue;
        }

        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue)
        {
            object v = Get(key);
            return v is float ? (float)v : defaultValue;
        }

        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            object v = Get(key);
            return v is string ? (string)v : defaultValue;
        }

        public static bool HasKey(string key)
        {
            lock (s_Lock) return Values().ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            lock (s_Lock)
            {
                if (Values().Remove(key)) Write();
            }
        }

        public static void DeleteAll()
        {
            lock (s_Lock)
            {
                Values().Clear();
                Write();
            }
        }

        public static void Save()
        {
            lock (s_Lock)
            {
                Values();
                Write();
            }
        }

        // Forgets what was read, so the next use reads the file again (Engine.Reset).
        internal static void Unload()
        {
            lock (s_Lock)
            {
                s_Values = null;
                s_LoadedFrom = null;
            }
        }

        private static void Set(string key, object value)
        {
            if (key == null) throw new ArgumentNullException("key");
            lock (s_Lock)
            {
                Values()[key] = value;
                Write();
            }
        }

        private static object Get(string key)
        {
            if (key == null) return null;
            lock (s_Lock)
            {
                object v;
                return Values().TryGetValue(key, out v) ? v : null;
            }
        }

        private static string FilePath()
        {
            return Path.Combine(Application.persistentDataPath, kFileName);
        }

        private static Dictionary<string, object> Values()
        {
            string path = FilePath();
            if (s_Values != null && s_LoadedFrom == path) return s_Values;
            s_Values = new Dictionary<string, object>();
            s_LoadedFrom = path;
            if (!File.Exists(path)) return s_Values;
            // A file that can't be parsed, or an entry with no type or value, only logs a warning;
            // entries read before the error are kept, and the next write replaces the file with
            // just those.
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
                {
                    foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                    {
                        string type = p.Value.GetProperty("type").GetString();
                        JsonElement value = p.Value.GetProperty("value");
                        if (type == "int") s_Values[p.Name] = value.GetInt32();
                        else if (type == "float") s_Values[p.Name] = value.GetSingle();
                        else s_Values[p.Name] = value.GetString();
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("PlayerPrefs: can't read " + path + ": " + e.Message);
            }
            return s_Values;
        }

        private static void Write()
        {
            string path = s_LoadedFrom ?? FilePath();
            using (MemoryStream stream = new MemoryStream())
            {
                using (Utf8JsonWriter w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
                {
                    w.WriteStartObject();
                    foreach (KeyValuePair<string, object> kv in s_Values)
                    {
                        w.WriteStartObject(kv.Key);
                        if (kv.Value is int)
                        {
                            w.WriteString("type", "int");
                            w.WriteNumber("value", (int)kv.Value);
                        }
                        else if (kv.Value is float)
                        {
                            w.WriteString("type", "float");
                            w.WriteNumber("value", (float)kv.Value);
                        }
                        else
                        {
                            w.WriteString("type", "string");
                            w.WriteString("value", (string)kv.Value);
                        }
                        w.WriteEndObject();
                    }
                    w.WriteEndObject();
                }
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                string temp = path + ".tmp";
                File.WriteAllBytes(temp, stream.ToArray());
                // The bytes go to a .tmp file first and then replace PlayerPrefs.json in one move,
                // so a write that stops partway leaves the old file whole.
                File.Move(temp, path, true);
            }
        }
    }
}
