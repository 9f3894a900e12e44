// Stand-in for Game Data Editor's runtime helpers (GameDataEditor): BasicFieldType, reading typed values out of an
// item's dictionary (TryGet*), Merge, float NearlyEqual, and asset paths for UnityEngine objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameDataEditor
{
    public enum BasicFieldType
    {
        Bool, Int, Float, String, Vector2, Vector3, Vector4, Color, GameObject, Texture2D, Material, AudioClip
    }

    public static class GDEExtensions
    {
        public static void Merge(this Dictionary<string, object> dict, bool overwrite, Dictionary<string, object> other)
        {
            foreach (var pair in other)
                if (overwrite || !dict.ContainsKey(pair.Key))
                    dict[pair.Key] = pair.Value;
        }

        public static bool TryGetBool(this Dictionary<string, object> dict, string key, out bool value)
        {
            object obj;
            value = false;
            if (dict == null || !dict.TryGetValue(key, out obj) || obj == null) return false;
            value = Convert.ToBoolean(obj);
            return true;
        }

        public static bool TryGetInt(this Dictionary<string, object> dict, string key, out int value)
        {
            object obj;
            value = 0;
            if (dict == null || !dict.TryGetValue(key, out obj) || obj == null) return false;
            value = Convert.ToInt32(obj);
            return true;
        }

        public static bool TryGetFloat(this Dictionary<string, object> dict, string key, out float value)
        {
            object obj;
            value = 0f;
            if (dict == null || !dict.TryGetValue(key, out obj) || obj == null) return false;
            value = Convert.ToSingle(obj);
            return true;
        }

        public static bool TryGetString(this Dictionary<string, object> dict, string key, out string value)
        {
            object obj;
            value = "";
            if (dict == null || !dict.TryGetValue(key, out obj) || obj == null) return false;
            value = obj.ToString();
            return true;
        }

        public static bool NearlyEqual(this float a, float b)
        {
            return Math.Abs(a - b) < 0.0001f;
        }

        // At run time an asset's path is its name (no AssetDatabase).
        public static string GetPath(this UnityEngine.Object obj) { return obj == null ? "" : obj.name; }
        public static List<string> GetPathList<T>(this List<T> list) where T : UnityEngine.Object
        {
            return list == null ? new List<string>() : list.Select(x => x.GetPath()).ToList();
        }
        public static List<List<string>> GetPathList<T>(this List<List<T>> list) where T : UnityEngine.Object
        {
            return list.Select(x => x.GetPathList()).ToList();
        }
    }
}
