// Stand-in for UnityEngine.SceneManagement (Unity engine) and AsyncOperation: no scene files exist, so a scene
// is a name; the game starts in one loaded scene, "Main". Unloading logs and gives a finished AsyncOperation.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get { return true; } }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal string m_name;
        public string name { get { return m_name; } }
        public bool isLoaded { get { return m_name != null && SceneManager.s_loaded.Contains(m_name); } }
    }

    public static class SceneManager
    {
        internal static readonly List<string> s_loaded = new List<string> { "Main" };

        public static Scene GetActiveScene() { return new Scene { m_name = s_loaded.Count > 0 ? s_loaded[0] : null }; }
        public static Scene GetSceneByName(string name) { return new Scene { m_name = s_loaded.Contains(name) ? name : null }; }
        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            Debug.Log("SceneManager.UnloadSceneAsync: " + sceneName);
            s_loaded.Remove(sceneName);
            return new AsyncOperation();
        }
        public static AsyncOperation UnloadSceneAsync(Scene scene) { return UnloadSceneAsync(scene.name); }

        internal static void ResetScenes() { s_loaded.Clear(); s_loaded.Add("Main"); }
    }
}
