// Stand-in for the Unity engine (UnityEngine): Time — the clock of the player loop. All times are simulated: they
// advance by PlayerLoop.frameTime per played frame (scaled by timeScale where Unity scales them), so runs repeat exactly.
namespace UnityEngine
{
    public static partial class Time
    {
        const float MaximumDeltaTime = 0.3333333f;
        static float s_Time, s_UnscaledTime, s_DeltaTime, s_UnscaledDeltaTime, s_FixedTime;
        static bool s_InFixed;
        static float s_TimeScale = 1f;
        /// <summary>Scaled seconds since start (inside FixedUpdate: the fixed step's time).</summary>
        public static float time => s_InFixed ? s_FixedTime : s_Time;
        public static float unscaledTime => s_UnscaledTime;
        public static float realtimeSinceStartup => s_UnscaledTime;
        public static float deltaTime => s_InFixed ? fixedDeltaTime : s_DeltaTime;
        public static float unscaledDeltaTime => s_UnscaledDeltaTime;
        static float s_FixedDeltaTime = 0.02f;
        /// <summary>As in Unity, never below 0.0001 (a pause that scales it to 0 must not stall the fixed steps).</summary>
        public static float fixedDeltaTime { get => s_FixedDeltaTime; set => s_FixedDeltaTime = System.Math.Max(value, 0.0001f); }
        public static float fixedTime => s_FixedTime;
        public static int frameCount { get; private set; }
        public static int renderedFrameCount => frameCount;
        public static float timeScale
        {
            get => s_TimeScale;
            set { if (value < 0 || value > 100) { Debug.LogError("Time.timeScale is out of range. Needs to be between 0 and 100."); return; } s_TimeScale = value; }
        }

        internal static void BeginFrame(float unscaled)
        {
            frameCount++;
            s_UnscaledDeltaTime = unscaled;
            s_UnscaledTime += unscaled;
            s_DeltaTime = System.Math.Min(unscaled, MaximumDeltaTime) * s_TimeScale;
            s_Time += s_DeltaTime;
        }
        internal static void BeginFixedStep() { s_InFixed = true; s_FixedTime += fixedDeltaTime; }
        internal static void EndFixedStep() { s_InFixed = false; }
        internal static void ResetClock()
        {
            s_Time = s_UnscaledTime = s_DeltaTime = s_UnscaledDeltaTime = s_FixedTime = 0;
            s_TimeScale = 1; fixedDeltaTime = 0.02f; frameCount = 0; s_InFixed = false;
        }
    }
}
