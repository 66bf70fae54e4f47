// Stand-in for part of the Unity engine: Screen, SleepTimeout, QualitySettings, ShadowQuality and
// SystemInfo, all plain values.
namespace UnityEngine
{
    public static class Screen
    {
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        /// <summary>
        /// Fixed at 1920 by 1080 in this stub; Unity reports the actual screen or window size.
        /// </summary>
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public enum ShadowQuality
    {
        Disable,
        HardOnly,
        All
    }

    public static class QualitySettings
    {
        public static ShadowQuality shadows { get; set; } = ShadowQuality.All;
    }

    public static class SystemInfo
    {
        public static string operatingSystem { get { return "Linux"; } }
        public static string deviceModel { get { return "Desktop"; } }
        public static string graphicsDeviceVendor { get { return "None"; } }
        public static string graphicsDeviceName { get { return "Null Device"; } }
    }
}
