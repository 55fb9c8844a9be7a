// Stand-in for UnityEngine.Screen: the display (a 1920x1080 landscape screen unless set otherwise).
namespace UnityEngine
{
    public enum ScreenOrientation
    {
        Unknown = 0,
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5,
        Landscape = 3,
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public sealed class Screen
    {
        private static int sWidth = 1920;
        private static int sHeight = 1080;

        public static int width => sWidth;
        public static int height => sHeight;
        /// <summary>
        /// Fixed here; Unity reports the display's dpi.
        /// </summary>
        public static float dpi => 326f;
        public static bool fullScreen { get; set; } = true;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static Rect safeArea => new Rect(0f, 0f, sWidth, sHeight);
        public static Resolution currentResolution => new Resolution { width = sWidth, height = sHeight, refreshRate = 60 };
        public static Resolution[] resolutions => new[] { currentResolution };

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // Applied at once here; Unity applies it when the frame ends.
            sWidth = width;
            sHeight = height;
            fullScreen = fullscreen;
        }

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            // preferredRefreshRate is ignored.
            SetResolution(width, height, fullscreen);
        }
    }
}
