// Stand-in for Unity's UnityEngine.Time: engine time advanced by EngineHost frames (wall clock or a test's step).
namespace UnityEngine
{
    /// <summary>Frame time; every value changes only when EngineHost runs a frame.</summary>
    public static class Time
    {
        /// <summary>Largest scaled step of one frame, as Unity's maximumDeltaTime.</summary>
        public const float MaximumDeltaTime = 1f / 3f;

        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = time = unscaledTime = realtimeSinceStartup = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }

        /// <summary>Starts a frame: real seconds elapsed, with the step capped when capStep (wall clock).</summary>
        internal static void Advance(float elapsed, bool capStep)
        {
            float step = capStep && elapsed > MaximumDeltaTime ? MaximumDeltaTime : elapsed;
            frameCount++;
            realtimeSinceStartup += elapsed;
            unscaledDeltaTime = step;
            unscaledTime += step;
            deltaTime = step * timeScale;
            time += deltaTime;
        }
    }
}
