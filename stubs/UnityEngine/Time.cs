// Stand-in for Unity: Time, driven by Engine.Frame (plain C#, not the real engine).
namespace UnityEngine
{
    /// <summary>The simulated clocks. Each Engine.Frame adds Engine.FrameStep (times timeScale for the scaled clock).</summary>
    public static class Time
    {
        internal static double ScaledTime;
        internal static double UnscaledTime;

        static float _timeScale = 1f;

        /// <summary>Scaled seconds since the start (or the last Engine.Reset).</summary>
        public static float time => (float)ScaledTime;

        /// <summary>The frame step (fixed; Engine.FrameStep once a frame has run).</summary>
        public static float deltaTime { get; private set; }

        public static float timeScale
        {
            get => _timeScale;
            set => _timeScale = value;
        }

        /// <summary>Unscaled simulated seconds (not the wall clock).</summary>
        public static float realtimeSinceStartup => (float)UnscaledTime;

        internal static void Advance(float step)
        {
            deltaTime = step;
            ScaledTime += (double)step * _timeScale;
            UnscaledTime += step;
        }

        internal static void Reset()
        {
            ScaledTime = 0;
            UnscaledTime = 0;
            deltaTime = 0f;
            _timeScale = 1f;
        }
    }
}
