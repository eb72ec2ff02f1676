// Stand-in for UnityEngine.Application, Screen, SystemInfo and QualitySettings (engine host and device,
// not rebuilt): an Android phone. persistentDataPath is the folder named by the environment variable
// GAME_DATA_PATH (default: the user's local application data folder); URLs opened are logged.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        /// <summary>
        /// These members number from 0 in the order listed, unlike Unity's RuntimePlatform, whose
        /// members carry fixed values with gaps between them, so a cast to or from int gives other
        /// numbers.
        /// </summary>
        OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, WebGLPlayer,
        MetroPlayerX86, MetroPlayerX64, MetroPlayerARM, PS4, XboxOne, tvOS
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English,
        Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese,
        Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak,
        Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional,
        Unknown
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        public static string identifier { get { return "com.stand_in.skateboarding"; } }

        public static string version { get { return "1.0"; } }

        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

        public static bool genuineCheckAvailable { get { return false; } }

        public static bool genuine { get { return true; } }

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "skateboarding-stand-in");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>The stand-in device has no advertising id service: the request is unsupported.</summary>
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback callback) { return false; }

        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
    }

    public static class Screen
    {
        /// <summary>
        /// The size and dpi are fixed for a portrait phone, where Unity reports the real screen's
        /// values.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
        public static float dpi { get { return 420f; } }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "Stand-in phone"; } }
        public static string deviceName { get { return "stand-in"; } }
        public static string operatingSystem { get { return "Android OS (stand-in)"; } }
        /// <summary>
        /// This is the host machine's core count, while the other answers are fixed, unlike Unity,
        /// which reads them from the device.
        /// </summary>
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static string processorType { get { return "ARM64"; } }
        public static int systemMemorySize { get { return 4096; } }
    }

    public enum ShadowQuality { Disable, HardOnly, All }

    public static class QualitySettings
    {
        public static ShadowQuality shadows = ShadowQuality.All;
        public static int masterTextureLimit;
    }
}
