// Stand-in for Unity's UnityEngine.Screen: the device screen's size, density and orientation,
// which the host can set.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; set; } = 1334;
        public static int height { get; set; } = 750;
        public static float dpi { get; set; } = 326f;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static int sleepTimeout { get; set; }
    }

    public enum ScreenOrientation
    {
        Unknown = 0,
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5,
        Landscape = 3
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }
}
