// Stand-in for Unity's UnityEngine.Time: engine time advanced by EngineHost frames (wall clock or a test's step).
using System;
using System.Diagnostics;

namespace UnityEngine
{
    /// <summary>
    /// Frame time; every value changes only when EngineHost runs a frame, but for realtimeSinceStartup, which
    /// reads the real clock when asked while frames run on the wall clock, as Unity's does.
    /// </summary>
    public static class Time
    {
        /// <summary>Largest scaled step of one frame, as Unity's maximumDeltaTime.</summary>
        public const float MaximumDeltaTime = 1f / 3f;

        private static readonly Stopwatch clock = Stopwatch.StartNew();
        private static TimeSpan frameClock;
        private static bool onWallClock;
        private static float frameRealtime;

        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float realtimeSinceStartup
        {
            get { return frameRealtime + (onWallClock ? (float)(clock.Elapsed - frameClock).TotalSeconds : 0f); }
        }

        internal static void Reset()
        {
            deltaTime = time = unscaledTime = frameRealtime = 0f;
            onWallClock = false;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }

        /// <summary>Starts a frame: real seconds elapsed, with the step capped when capStep (wall clock).</summary>
        internal static void Advance(float elapsed, bool capStep)
        {
            float step = capStep && elapsed > MaximumDeltaTime ? MaximumDeltaTime : elapsed;
            frameCount++;
            frameRealtime += elapsed;
            frameClock = clock.Elapsed;
            onWallClock = capStep;
            unscaledTime += step;
            deltaTime = step * timeScale;
            time += deltaTime;
        }
    }
}
