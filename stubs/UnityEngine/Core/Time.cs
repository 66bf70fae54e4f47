// Stand-in for part of the Unity engine: UnityEngine.Time. The clocks are simulated: EngineHost.RunFrame
// advances them by a fixed unscaled 1/60 s a frame, so runs are repeatable.
namespace UnityEngine
{
    public static class Time
    {
        internal const float FrameLength = 1f / 60f;

        static float s_TimeScale = 1f;
        static float s_FrameDeltaTime;
        internal static double timeAsDouble;
        internal static double unscaledTimeAsDouble;
        internal static bool inFixedStep;

        /// <summary>Scaled seconds of this frame (Time.fixedDeltaTime inside FixedUpdate).</summary>
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : s_FrameDeltaTime; } }

        /// <summary>
        /// Fixed at 1/60 s here; Unity measures each real frame.
        /// </summary>
        public static float unscaledDeltaTime { get { return FrameLength; } }

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float timeScale
        {
            get { return s_TimeScale; }
            set
            {
                if (value < 0f)
                {
                    Debug.LogError("Time.timeScale can't be negative");
                    return;
                }
                s_TimeScale = value;
            }
        }

        public static float time { get { return (float)timeAsDouble; } }
        public static float unscaledTime { get { return (float)unscaledTimeAsDouble; } }
        /// <summary>
        /// Simulated here and equal to unscaledTime; in Unity it is wall-clock time since startup.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)unscaledTimeAsDouble; } }

        internal static void BeginFrame()
        {
            s_FrameDeltaTime = FrameLength * s_TimeScale;
            timeAsDouble += s_FrameDeltaTime;
            unscaledTimeAsDouble += FrameLength;
        }

        internal static void Reset()
        {
            s_TimeScale = 1f;
            s_FrameDeltaTime = FrameLength;
            fixedDeltaTime = 0.02f;
            timeAsDouble = 0;
            unscaledTimeAsDouble = 0;
            inFixedStep = false;
        }

        static Time()
        {
            s_FrameDeltaTime = FrameLength;
        }
    }
}
