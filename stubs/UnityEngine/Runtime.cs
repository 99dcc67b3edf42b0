// Stand-in for the Unity engine: Time, Debug, Application, Screen, SystemInfo, QualitySettings,
// AudioListener and the scene manager, answering from the Engine and the host's settings.
using System;

namespace UnityEngine
{
    public static class Time
    {

        public static float time { get { return Engine.s_time; } }
        public static float deltaTime { get { return Engine.s_inFixedUpdate ? Engine.s_fixedDeltaTime : Engine.s_deltaTime; } }
        /// <summary>
        /// The raw frame delta, not smoothed over frames as in Unity.
        /// </summary>
        public static float smoothDeltaTime { get { return Engine.s_deltaTime; } }
        public static float fixedDeltaTime { get { return Engine.s_fixedDeltaTime; } }
        public static int frameCount { get { return Engine.s_frame; } }
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.RaiseLog(text, type);
        }

        public static void Log(object message) { Write(LogType.Log, message); }
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
        public static void LogException(Exception exception, Object context) { Write(LogType.Exception, exception); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum SystemLanguage { English = 10, Polish = 27, Russian = 30, Unknown = 42 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        internal static bool s_quit;
        internal static string s_persistentDataPath = ".";
        internal static NetworkReachability s_reachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        internal static void RaiseLog(string text, LogType type)
        {
            LogCallback cb = logMessageReceived;
            if (cb != null) cb(text, type == LogType.Log ? "" : Environment.StackTrace, type);
        }

        public static string persistentDataPath { get { return s_persistentDataPath; } }
        public static string version { get { return "1.0"; } }
        public static string identifier { get { return "com.example.game"; } }
        public static bool isEditor { get { return false; } }
        /// <summary>
        /// Stored only; no frame rate is enforced.
        /// </summary>
        public static int targetFrameRate { get; set; }
        public static bool isPlaying { get { return true; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static NetworkReachability internetReachability { get { return s_reachability; } }

        /// <summary>
        /// Unity logs nothing on quit; here the call goes through Debug.Log, so logMessageReceived
        /// handlers see it too.
        /// </summary>
        public static void Quit() { s_quit = true; Debug.Log("Application.Quit"); }
        /// <summary>
        /// No browser opens; the address is only logged.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

        public static string loadedLevelName { get { return Engine.ActiveScene != null ? Engine.ActiveScene.Name : ""; } }
        public static void LoadLevel(int index) { Engine.RequestLoad(Engine.FindScene(null, index)); }
        public static void LoadLevel(string name) { Engine.RequestLoad(Engine.FindScene(name, -1)); }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed size whatever the window, unlike Unity, which reports the real screen.
        /// </summary>
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
    }


    public static class SystemInfo
    {
        public static string deviceModel { get { return "StandIn"; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
    }

    public static class QualitySettings
    {
        static int s_level;
        /// <summary>
        /// The level is only stored and changes nothing, unlike Unity, which applies that level's
        /// settings.
        /// </summary>
        public static void SetQualityLevel(int index) { s_level = index; }
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Engine.RequestLoad(Engine.FindScene(sceneName, -1)); }
        public static void LoadScene(int sceneBuildIndex) { Engine.RequestLoad(Engine.FindScene(null, sceneBuildIndex)); }
    }
}
