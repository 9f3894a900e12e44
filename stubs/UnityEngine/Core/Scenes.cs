// Stand-in for UnityEngine.SceneManagement (Unity engine) and AsyncOperation: no scene files exist, so a scene
// is a name; the game starts in one loaded scene, "Main". A root object belongs to the scene active when it was
// made (or that of the hierarchy it left); unloading a scene destroys its root objects at once.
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
        internal static string s_active = "Main";

        public static Scene GetActiveScene() { return new Scene { m_name = s_active }; }
        public static Scene GetSceneByName(string name) { return new Scene { m_name = s_loaded.Contains(name) ? name : null }; }
        public static Scene CreateScene(string sceneName)
        {
            s_loaded.Add(sceneName);
            return new Scene { m_name = sceneName };
        }
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            s_active = scene.name;
            return true;
        }
        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            Debug.Log("SceneManager.UnloadSceneAsync: " + sceneName);
            foreach (var g in EngineLoop.s_objects.ToArray())
                if (!g.m_destroyed && g.m_transform.m_parent == null && g.m_scene == sceneName) Lifecycle.DestroyObject(g);
            s_loaded.Remove(sceneName);
            if (s_active == sceneName) s_active = s_loaded.Count > 0 ? s_loaded[0] : null;
            return new AsyncOperation();
        }
        public static AsyncOperation UnloadSceneAsync(Scene scene) { return UnloadSceneAsync(scene.name); }

        internal static void ResetScenes() { s_loaded.Clear(); s_loaded.Add("Main"); s_active = "Main"; }
    }
}
