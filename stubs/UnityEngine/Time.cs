// Stand-in for Unity's Time: each frame of the stand-in advances game time by 1/30 s scaled by
// timeScale; realtimeSinceStartup is wall-clock time.
namespace UnityEngine
{
    public class Time
    {
        public const float FrameStep = 1f / 30f;
        private static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();

        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float time { get; private set; }
        public static float deltaTime { get { return FrameStep * timeScale; } }
        public static float unscaledDeltaTime { get { return FrameStep; } }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }

        internal static void Advance()
        {
            frameCount++;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }
}
