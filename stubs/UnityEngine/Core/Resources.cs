// Stand-in for UnityEngine.Resources and TextAsset (Unity engine): loads from a folder (RootPath). A prefab is a
// descriptor "<path>.prefab.json" (see Prefabs.cs); a prefab without one is a blank object with the component
// asked for; missing art is a blank asset named after the path; a TextAsset is the text of "<path>" or "<path>.*".
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        public static string RootPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");
        static readonly Dictionary<(string, Type), Object> s_cache = new Dictionary<(string, Type), Object>();

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type type)
        {
            path = path.Replace('\\', '/').Trim('/');
            if (s_cache.TryGetValue((path, type), out var hit) && hit) return hit;
            var asset = LoadNew(path, type);
            if (asset != null) s_cache[(path, type)] = asset;
            return asset;
        }

        static Object LoadNew(string path, Type type)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            string descriptor = Path.Combine(RootPath, path + ".prefab.json");
            bool isPrefab = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
            if (isPrefab || (type == typeof(Object) && File.Exists(descriptor)))
            {
                GameObject go;
                if (type == typeof(GameObject) || type == typeof(Object)) go = File.Exists(descriptor) ? Prefabs.Build(descriptor, path, name) : Prefabs.Blank(name, null);
                else go = File.Exists(descriptor) ? Load<GameObject>(path) : Prefabs.Blank(name, type);
                return type == typeof(GameObject) || type == typeof(Object) ? go : go.GetComponent(type);
            }
            string file = FindFile(path);
            if (type == typeof(TextAsset) || (type == typeof(Object) && file != null))
                return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = name };
            if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type)) return null;
            var blank = (Object)Activator.CreateInstance(type, true);
            blank.name = name;
            return blank;
        }

        static string FindFile(string path)
        {
            string full = Path.Combine(RootPath, path);
            if (File.Exists(full)) return full;
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            foreach (var f in Directory.GetFiles(dir, Path.GetFileName(full) + ".*"))
                if (!f.EndsWith(".meta") && !f.EndsWith(".prefab.json")) return f;
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var result = new List<T>();
            path = path.Replace('\\', '/').Trim('/');
            string dir = Path.Combine(RootPath, path);
            if (!Directory.Exists(dir)) return result.ToArray();
            bool prefabs = typeof(T) == typeof(GameObject) || typeof(Component).IsAssignableFrom(typeof(T));
            var seen = new HashSet<string>();
            var files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
            Array.Sort(files, StringComparer.Ordinal);
            foreach (var f in files)
            {
                if (f.EndsWith(".meta")) continue;
                bool isPrefab = f.EndsWith(".prefab.json");
                if (prefabs != isPrefab && typeof(T) != typeof(Object)) continue;
                string rel = Path.GetRelativePath(RootPath, f).Replace('\\', '/');
                rel = isPrefab ? rel.Substring(0, rel.Length - ".prefab.json".Length) : Path.ChangeExtension(rel, null);
                if (!seen.Add(rel)) continue;
                if (Load(rel, typeof(T)) is T asset) result.Add(asset);
            }
            return result.ToArray();
        }

        /// <summary>
        /// This unloads nothing and returns an AsyncOperation whose isDone is already true, whereas
        /// Unity frees the assets that are no longer referenced, asynchronously.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

        internal static void Remember(string path, GameObject prefab) { s_cache[(path, typeof(GameObject))] = prefab; }
        internal static void ClearCache() { s_cache.Clear(); }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_bytes;
        public TextAsset() : this(new byte[0]) { }
        internal TextAsset(byte[] bytes) { m_bytes = bytes; }
        public string text { get { return new StreamReader(new MemoryStream(m_bytes), Encoding.UTF8, true).ReadToEnd(); } }
    }
}
