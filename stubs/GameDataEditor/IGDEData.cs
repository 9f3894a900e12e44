// Stand-in for Game Data Editor's IGDEData (GameDataEditor): the base of the generated item classes, loading an item
// by key from GDEDataManager (defaults from the data file, then saved values), and its schema/key helpers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameDataEditor
{
    public abstract class IGDEData
    {
        protected string _key;
        public string Key { get { return _key; } }

        protected IGDEData(string key)
        {
            _key = key;
            Dictionary<string, object> dict;
            GDEDataManager.Get(key, out dict);
            LoadFromDict(key, dict);
        }

        public abstract Dictionary<string, object> SaveToDict();
        public abstract void UpdateCustomItems(bool rebuildKeyList);
        public abstract void LoadFromDict(string dataKey, Dictionary<string, object> dict);
        public abstract void LoadFromSavedData(string dataKey);
    }

    public static class IGDEDataExtensions
    {
        // GDEFooBarData -> "FooBar"
        public static string SchemaName(Type type)
        {
            string name = type.Name;
            if (name.StartsWith("GDE")) name = name.Substring(3);
            if (name.EndsWith("Data")) name = name.Substring(0, name.Length - 4);
            return name;
        }

        public static string SchemaName(this IGDEData data) { return SchemaName(data.GetType()); }
        public static string SchemaName<T>(this List<T> list) where T : IGDEData { return SchemaName(typeof(T)); }
        public static string SchemaName<T>(this List<List<T>> list) where T : IGDEData { return SchemaName(typeof(T)); }

        public static List<string> GetKeyList<T>(this List<T> list) where T : IGDEData
        {
            return list == null ? new List<string>() : list.Select(x => x == null ? "" : x.Key).ToList();
        }
        public static List<List<string>> GetKeyList<T>(this List<List<T>> list) where T : IGDEData
        {
            return list.Select(x => x.GetKeyList()).ToList();
        }
    }
}
