// Stand-in for the Unity engine's Screen and SystemInfo: a phone-sized screen (1080x1920 at 440 dpi,
// portrait) that a run may change with Screen.SetResolution, and SystemInfo (no gyroscope unless a run sets one).
namespace UnityEngine
{
    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, Landscape = 3, LandscapeRight = 4, AutoRotation = 5 }

    public static class Screen
    {
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;
        public static float dpi { get; set; } = 440f;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width; Screen.height = height;
        }
    }

    public static class SystemInfo
    {
        public static bool supportsGyroscope { get; set; }
        public static string deviceModel { get; set; } = "StandIn Device";
        public static string operatingSystem { get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; } }
        public static int systemMemorySize { get { return (int)(System.GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
    }
}
