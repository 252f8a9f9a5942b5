// Stand-in for the Unity engine (UnityEngine.Application and its enums): an Android player on this machine; paths from the environment.
using System;
using System.IO;

namespace UnityEngine
{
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

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application
    {
        static string createdDataDir;
        static string assetsSearchedFrom;
        static string assetsFound;

        // GAME_DATA_PATH, else <cwd>/SaveData; created on first use.
        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                p = Path.GetFullPath(string.IsNullOrEmpty(p) ? Path.Combine(Directory.GetCurrentDirectory(), "SaveData") : p);
                if (p != createdDataDir)
                {
                    Directory.CreateDirectory(p);
                    createdDataDir = p;
                }
                return p;
            }
        }

        // GAME_ASSETS_PATH, else the nearest "Assets" folder up from the current directory or the program's folder.
        public static string dataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("GAME_ASSETS_PATH");
                if (!string.IsNullOrEmpty(p))
                {
                    return Path.GetFullPath(p);
                }
                string cwd = Directory.GetCurrentDirectory();
                if (assetsSearchedFrom != cwd)
                {
                    assetsFound = FindAssets(cwd) ?? FindAssets(AppContext.BaseDirectory) ?? Path.Combine(cwd, "Assets");
                    assetsSearchedFrom = cwd;
                }
                return assetsFound;
            }
        }

        static string FindAssets(string from)
        {
            for (DirectoryInfo d = new DirectoryInfo(from); d != null; d = d.Parent)
            {
                string a = Path.Combine(d.FullName, "Assets");
                if (Directory.Exists(a))
                {
                    return a;
                }
            }
            return null;
        }

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.Android; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        /// <summary>
        /// version, productName and identifier are fixed strings in this stub; Unity reads them
        /// from the build's player settings.
        /// </summary>
        public static string version
        {
            get { return "1.0.0"; }
        }

        public static string productName
        {
            get { return "NavalBattle"; }
        }

        public static string identifier
        {
            get { return "com.DefaultCompany.NavalBattle"; }
        }

        /// <summary>
        /// Reachability and system language are fixed values here, where Unity asks the device.
        /// </summary>
        public static NetworkReachability internetReachability
        {
            get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        public static SystemLanguage systemLanguage
        {
            get { return SystemLanguage.English; }
        }

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// Quit only sets a flag on Engine here, and OpenURL only logs the link; Unity ends the
        /// player and opens the link.
        /// </summary>
        public static void Quit()
        {
            Engine.QuitRequested = true;
        }

        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }
    }
}
