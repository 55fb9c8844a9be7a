// Stand-in for UnityEngine.Time: frame times, advanced by Engine.StepFrame (game time is scaled by
// timeScale; realtimeSinceStartup is the real clock).
using System.Diagnostics;

namespace UnityEngine
{
    /// <summary>
    /// Frame clock: BeginFrame adds one frame's unscaled seconds, scaled by timeScale, to the
    /// running times, and Reset zeroes everything and restores the defaults.
    /// </summary>
    public static class Time
    {
        private static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        private static float s_DeltaTime;
        private static float s_SmoothDeltaTime;
        internal static bool s_InFixedUpdate;
        private static float s_LevelLoadTime;

        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;

        /// <summary>The scaled time of this frame (fixedDeltaTime inside FixedUpdate).</summary>
        public static float deltaTime
        {
            get { return s_InFixedUpdate ? fixedDeltaTime : s_DeltaTime; }
        }

        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float fixedTime { get; private set; }
        public static int frameCount { get; private set; }

        public static float smoothDeltaTime
        {
            get { return s_SmoothDeltaTime; }
        }

        public static float timeSinceLevelLoad
        {
            get { return time - s_LevelLoadTime; }
        }

        public static float realtimeSinceStartup
        {
            get { return (float)s_Clock.Elapsed.TotalSeconds; }
        }

        internal static void BeginFrame(float unscaled)
        {
            frameCount++;
            unscaledDeltaTime = unscaled;
            s_DeltaTime = unscaled * timeScale;
            s_SmoothDeltaTime = frameCount == 1 ? s_DeltaTime : s_SmoothDeltaTime + (s_DeltaTime - s_SmoothDeltaTime) * 0.2f;
            time += s_DeltaTime;
            unscaledTime += unscaled;
            // In this stub fixedTime just copies time, unlike Unity, which advances it in
            // fixedDeltaTime steps.
            fixedTime = time;
        }

        internal static void LevelLoaded()
        {
            s_LevelLoadTime = time;
        }

        internal static void Reset()
        {
            s_DeltaTime = 0f;
            s_SmoothDeltaTime = 0f;
            s_InFixedUpdate = false;
            s_LevelLoadTime = 0f;
            unscaledDeltaTime = 0f;
            time = 0f;
            unscaledTime = 0f;
            fixedTime = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}
