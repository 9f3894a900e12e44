// Stand-in for UnityEngine's Application, Screen and SystemInfo (Unity engine): a desktop player, offline,
// portrait 1080x1920; the host and tests change platform, reachability and data folder by the setters.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        static string s_dataPath;
        public static RuntimePlatform platform { get; private set; } = RuntimePlatform.LinuxPlayer;
        public static NetworkReachability internetReachability { get; private set; } = NetworkReachability.NotReachable;
        /// <summary>
        /// Always English in this stub, whereas Unity reports the device's language.
        /// </summary>
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static string version { get { return "1.0"; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
        public static string persistentDataPath
        {
            get
            {
                if (s_dataPath == null) SetPersistentDataPath(Path.Combine(Path.GetTempPath(), "game-data"));
                return s_dataPath;
            }
        }

        public static void SetPlatform(RuntimePlatform value) { platform = value; }
        public static void SetInternetReachability(NetworkReachability value) { internetReachability = value; }
        public static void SetPersistentDataPath(string path) { Directory.CreateDirectory(path); s_dataPath = path; }

        /// <summary>
        /// Only logs the URL; Unity opens it in the system's handler.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

        // The player ends: the host, which owns the process, listens to quitting.
        public static event Action quitting;
        /// <summary>
        /// Raises quitting at once but leaves the process running, unlike Unity, where the player
        /// shuts down.
        /// </summary>
        public static void Quit() { Debug.Log("Application.Quit"); quitting?.Invoke(); }
    }

    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, WebGLPlayer = 17 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { English = 10 }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "Stand-in PC"; } }
        public static string deviceName { get { return "stand-in"; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static bool supportsGyroscope { get { return false; } }
    }
}
