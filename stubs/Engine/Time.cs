// Stand-in for UnityEngine.Time: simulated clocks driven by EngineHost.RunFrame (each frame lasts
// EngineHost.FrameTime unscaled seconds). deltaTime = unscaled frame time * timeScale, or the fixed step
// inside FixedUpdate (and the trigger messages of that step). The clocks since the start are host-side:
// EngineHost.GameTime (scaled) and EngineHost.RealTime (unscaled).
namespace UnityEngine
{
    public static class Time
    {
        internal static float s_Delta = 1f / 30f;
        internal static float s_UnscaledDelta = 1f / 30f;
        internal static float s_TimeScale = 1f;
        internal static double s_Time;
        internal static double s_UnscaledTime;
        internal static bool s_InFixed;

        public static float deltaTime => s_InFixed ? EngineHost.FixedStep : s_Delta;
        public static float unscaledDeltaTime => s_UnscaledDelta;

        public static float timeScale
        {
            get => s_TimeScale;
            set => s_TimeScale = value < 0f ? 0f : value;
        }

        internal static void Reset()
        {
            s_Delta = EngineHost.FrameTime;
            s_UnscaledDelta = EngineHost.FrameTime;
            s_TimeScale = 1f;
            s_Time = 0;
            s_UnscaledTime = 0;
            s_InFixed = false;
        }
    }
}
