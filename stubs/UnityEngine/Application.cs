// Stand-in for Unity: Application, Screen and SystemInfo (plain C#, not the real engine).
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>Facts about the running application.</summary>
    public static class Application
    {
        /// <summary>The environment variable that names the save folder.</summary>
        internal const string DataDirVariable = "GAME_DATA_DIR";

        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        /// <summary>Raised for every Debug.Log* message.</summary>
        public static event LogCallback logMessageReceived;

        /// <summary>False unless a test or the player says otherwise.</summary>
        public static bool isMobilePlatform { get; set; }

        public static bool isEditor => false;

        /// <summary>
        /// The folder of saved data: $GAME_DATA_DIR, else "SaveData" under the current directory.
        /// Read at each call and created if missing.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable(DataDirVariable);
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Directory.GetCurrentDirectory(), "SaveData");
                }
                path = Path.GetFullPath(path);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>Opens nothing: logs the address.</summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);

        internal static void RaiseLogMessage(string condition, string stackTrace, LogType type)
        {
            LogCallback handlers = logMessageReceived;
            if (handlers == null)
            {
                return;
            }
            try
            {
                handlers(condition, stackTrace, type);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Exception in a logMessageReceived handler: " + e);
            }
        }
    }

    /// <summary>The screen size (settable; 1920 x 1080 by default).</summary>
    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public enum DeviceType
    {
        Desktop,
    }

    public enum OperatingSystemFamily
    {
        Other,
    }

    /// <summary>Plain facts about the device; deviceModel is settable (an "Amazon ..." model turns ads off).</summary>
    public static class SystemInfo
    {
        public static string deviceModel { get; set; } = "PC";
        public static string deviceName => "Stand-in";
        public static DeviceType deviceType => DeviceType.Desktop;
        public static string operatingSystem => "Stand-in OS";
        public static OperatingSystemFamily operatingSystemFamily => OperatingSystemFamily.Other;
    }
}
