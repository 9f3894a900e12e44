// Stand-in for UnityEngine's AndroidJavaClass / AndroidJavaObject (Unity's bridge to Android's Java runtime). There is no
// device here: the one Java path the game takes (Settings.Secure.getString(resolver, "android_id")) answers this
// machine's id, stable from run to run; other calls answer a plain object or the default.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        protected readonly string m_className;
        public AndroidJavaObject(string className) { m_className = className; }

        public T Call<T>(string methodName, params object[] args) { return Answer<T>(methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(methodName, args); }
        public T GetStatic<T>(string fieldName) { return Answer<T>(fieldName, new object[0]); }
        public void Dispose() { }

        T Answer<T>(string name, object[] args)
        {
            if (typeof(T) == typeof(string) && name == "getString" && args.Length > 1 && (args[1] as string) == "android_id")
            {
                uint id = 2166136261;
                foreach (char c in Environment.MachineName) id = (id ^ c) * 16777619;
                return (T)(object)id.ToString("x8");
            }
            if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)))
                return (T)(object)new AndroidJavaObject(m_className + "." + name);
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
