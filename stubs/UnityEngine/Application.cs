// Stand-in for Unity's UnityEngine.Application: the platform, the data folders and the log
// event. The platform, language and data folder can be set by the host or a test.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        static string s_PersistentDataPath;

        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }

        /// <summary>
        /// Unity's platform is read-only and reports the real device. Here it can be set, and it
        /// starts as LinuxPlayer.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

        public static bool isMobilePlatform
        {
            get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; }
        }

        /// <summary>
        /// Both values are fixed here: isEditor is always false and isPlaying always true. Unity
        /// reports whether the code runs inside the editor and whether play mode is on.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }

        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        /// <summary>Where the player's kept data (PlayerPrefs) lives.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (s_PersistentDataPath == null)
                {
                    s_PersistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity-player");
                }
                Directory.CreateDirectory(s_PersistentDataPath);
                return s_PersistentDataPath;
            }
            set { s_PersistentDataPath = value; }
        }

        public static string temporaryCachePath
        {
            get
            {
                string path = Path.Combine(persistentDataPath, "cache");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string dataPath { get { return AppContext.BaseDirectory; } }
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

        /// <summary>The page the player last asked the system to open.</summary>
        public static string lastOpenedURL { get; private set; }

        /// <summary>
        /// Nothing is opened here; the URL is only recorded and written to the console. Unity hands
        /// it to the system browser or handler.
        /// </summary>
        public static void OpenURL(string url)
        {
            lastOpenedURL = url;
            Console.WriteLine("OpenURL: " + url);
        }

        [Obsolete("use SceneManager.LoadSceneAsync")]
        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            return SceneManagement.SceneManager.LoadSceneAsync(levelName);
        }

        public static void Quit()
        {
            EngineLoop.SendToAll("OnApplicationQuit");
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
        Hungarian = 18
    }
}
