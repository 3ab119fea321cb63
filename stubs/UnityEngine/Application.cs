// Stand-in for the Unity engine (UnityEngine): Application — the player's folders (under UNITY_STUB_DATA, or
// <system temp>/unity-stub-player), platform facts, the log callback, OpenURL (logged and recorded) and Quit (ends the player loop).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, WebGLPlayer = 17, tvOS = 31 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }

    public static partial class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        static LogCallback s_Legacy;
        [Obsolete] public static void RegisterLogCallback(LogCallback handler) { s_Legacy = handler; }
        internal static void RaiseLog(string text, string stack, LogType type) { s_Legacy?.Invoke(text, stack, type); }

        /// <summary>Root of the player's folders: env UNITY_STUB_DATA, else a folder under the system temp dir.</summary>
        internal static string DataRoot
        {
            get
            {
                var env = Environment.GetEnvironmentVariable("UNITY_STUB_DATA");
                var root = string.IsNullOrEmpty(env) ? Path.Combine(Path.GetTempPath(), "unity-stub-player") : env;
                Directory.CreateDirectory(root);
                return root;
            }
        }
        static string Dir(string sub) { var d = Path.Combine(DataRoot, sub); Directory.CreateDirectory(d); return d.Replace('\\', '/'); }
        public static string persistentDataPath => Dir("persistent");
        public static string dataPath => Dir("Data");
        public static string streamingAssetsPath => Dir("Data/StreamingAssets");

        /// <summary>A desktop Linux player (this stand-in runs under Mono); tests may set another.</summary>
        public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.LinuxPlayer;
        public static bool isEditor => platform == RuntimePlatform.WindowsEditor;
        public static bool isPlaying => true;
        public static string identifier { get; internal set; } = "com.example.player";
        public static string productName { get; internal set; } = "Player";
        public static string version => (System.Reflection.Assembly.GetEntryAssembly() ?? typeof(Application).Assembly).GetName().Version.ToString();
        public static NetworkReachability internetReachability { get; internal set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>URLs the game asked to open, in order (nothing is opened here).</summary>
        public static readonly List<string> openedURLs = new List<string>();
        public static void OpenURL(string url)
        {
            openedURLs.Add(url);
            Debug.Log("Application.OpenURL: " + url);
        }

        /// <summary>Sends OnApplicationQuit to every script, saves PlayerPrefs and stops PlayerLoop.Run.</summary>
        public static void Quit()
        {
            if (PlayerLoop.quitRequested) return;
            PlayerLoop.quitRequested = true;
            PlayerLoop.SendApplicationMessage("OnApplicationQuit");
            PlayerPrefs.Save();
        }
    }
}
