// Stand-in for part of the Unity engine: UnityEngine.PlayerPrefs, kept in
// <Application.persistentDataPath>/playerprefs.json (read at first use, written on Save and on quit).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        const string FileName = "playerprefs.json";

        // Values are int or string.
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static bool loaded;

        public static bool HasKey(string key)
        {
            EnsureLoaded();
            return values.ContainsKey(key);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            EnsureLoaded();
            return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            EnsureLoaded();
            values[key] = value;
        }


        public static string GetString(string key, string defaultValue = "")
        {
            EnsureLoaded();
            return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            EnsureLoaded();
            values[key] = value ?? "";
        }

        public static void DeleteAll()
        {
            EnsureLoaded();
            values.Clear();
        }

        public static void Save()
        {
            EnsureLoaded();
            JObject json = new JObject();
            foreach (KeyValuePair<string, object> pair in values)
                json[pair.Key] = new JValue(pair.Value);
            File.WriteAllText(FilePath, json.ToString(Formatting.Indented));
        }

        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, FileName); }
        }

        static void EnsureLoaded()
        {
            if (loaded)
                return;
            loaded = true;
            values.Clear();
            string path = FilePath;
            if (!File.Exists(path))
                return;
            try
            {
                JObject json = JObject.Parse(File.ReadAllText(path));
                foreach (JProperty property in json.Properties())
                {
                    JToken token = property.Value;
                    if (token.Type == JTokenType.Integer)
                        values[property.Name] = token.Value<int>();
                    else if (token.Type == JTokenType.String)
                        values[property.Name] = token.Value<string>();
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("PlayerPrefs: could not read " + path + ": " + e.Message);
                values.Clear();
            }
        }

        /// <summary>Forgets the values in memory; they are read again from the file at next use.</summary>
        internal static void Unload()
        {
            values.Clear();
            loaded = false;
        }
    }
}
