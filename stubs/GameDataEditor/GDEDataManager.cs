// Stand-in for Game Data Editor's runtime GDEDataManager (GameDataEditor): reads the data file (JSON, items keyed by
// name, each with a "_gdeSchema" field) from Resources; changed values are kept in PlayerPrefs under "<item>_<field>".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace GameDataEditor
{
    public static class GDEDataManager
    {
        static Dictionary<string, object> dataDictionary = new Dictionary<string, object>();

        public static bool Init(string filePath)
        {
            TextAsset asset = Resources.Load<TextAsset>(filePath);
            if (asset == null || string.IsNullOrEmpty(asset.text))
            {
                Debug.LogError("GDEDataManager: cannot load " + filePath);
                return false;
            }
            using (JsonDocument doc = JsonDocument.Parse(asset.text))
                dataDictionary = (Dictionary<string, object>)FromJson(doc.RootElement);
            return true;
        }

        static object FromJson(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => FromJson(p.Value));
                case JsonValueKind.Array: return e.EnumerateArray().Select(FromJson).ToList();
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: long l; return e.TryGetInt64(out l) ? (object)l : e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }

        public static bool Get(string key, out Dictionary<string, object> data)
        {
            object obj = null;
            data = key != null && dataDictionary.TryGetValue(key, out obj) ? obj as Dictionary<string, object> : null;
            return data != null;
        }

        // Items of T's schema in file order, each built through T(string key).
        public static List<T> GetAllItems<T>() where T : IGDEData
        {
            string schema = IGDEDataExtensions.SchemaName(typeof(T));
            var keys = new List<string>();
            foreach (var pair in dataDictionary)
            {
                var item = pair.Value as Dictionary<string, object>;
                string itemSchema;
                if (item != null && item.TryGetString("_gdeSchema", out itemSchema) && itemSchema == schema)
                    keys.Add(pair.Key);
            }
            return keys.Select(key => (T)Activator.CreateInstance(typeof(T), key)).ToList();
        }

        public static T GetRandom<T>() where T : IGDEData
        {
            List<T> all = GetAllItems<T>();
            return all.Count == 0 ? null : all[UnityEngine.Random.Range(0, all.Count)];
        }

        // Lists only the keys of items made at run time (ShallowClone's), which no job makes.
        public static void RegisterItem(string schema, string key) { }

        static string PrefKey(string key, string field) { return key + "_" + field; }

        public static void ResetToDefault(string key, string field) { PlayerPrefs.DeleteKey(PrefKey(key, field)); }

        public static void SetBool(string key, string field, bool value) { PlayerPrefs.SetInt(PrefKey(key, field), value ? 1 : 0); }
        public static void SetInt(string key, string field, int value) { PlayerPrefs.SetInt(PrefKey(key, field), value); }
        public static void SetFloat(string key, string field, float value) { PlayerPrefs.SetFloat(PrefKey(key, field), value); }
        public static void SetString(string key, string field, string value) { PlayerPrefs.SetString(PrefKey(key, field), value ?? ""); }

        public static bool GetBool(string key, string field, bool defaultVal)
        {
            string k = PrefKey(key, field);
            return PlayerPrefs.HasKey(k) ? PlayerPrefs.GetInt(k) != 0 : defaultVal;
        }
        public static int GetInt(string key, string field, int defaultVal)
        {
            string k = PrefKey(key, field);
            return PlayerPrefs.HasKey(k) ? PlayerPrefs.GetInt(k) : defaultVal;
        }
        public static float GetFloat(string key, string field, float defaultVal)
        {
            string k = PrefKey(key, field);
            return PlayerPrefs.HasKey(k) ? PlayerPrefs.GetFloat(k) : defaultVal;
        }
        public static string GetString(string key, string field, string defaultVal)
        {
            string k = PrefKey(key, field);
            return PlayerPrefs.HasKey(k) ? PlayerPrefs.GetString(k) : defaultVal;
        }
    }
}
