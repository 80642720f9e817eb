// Stand-in for Unity: Time, following the host's frame loop (a frame is 1/60 s), not the wall clock.
namespace UnityEngine
{
    public static class Time
    {
        static float frameTime, scaledDelta, unscaledDelta, realtime;
        internal static float fixedTime;
        internal static bool inFixedStep;
        static float scale = 1f;

        public static float time => inFixedStep ? fixedTime : frameTime;
        public static float deltaTime => inFixedStep ? fixedDeltaTime : scaledDelta;
        public static float unscaledTime => realtime;
        public static float unscaledDeltaTime => unscaledDelta;
        public static float realtimeSinceStartup => realtime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }
        public static float timeScale
        {
            get => scale;
            set => scale = value < 0f ? 0f : value;
        }

        internal static void BeginFrame(float dt)
        {
            frameCount++;
            unscaledDelta = dt;
            realtime += dt;
            // Unlike Unity, which caps deltaTime at Time.maximumDeltaTime, this stub never caps a
            // long frame.
            scaledDelta = dt * scale;
            frameTime += scaledDelta;
        }

        internal static void Reset()
        {
            frameTime = scaledDelta = unscaledDelta = realtime = fixedTime = 0f;
            frameCount = 0;
            scale = 1f;
            fixedDeltaTime = 0.02f;
            inFixedStep = false;
        }
    }
}
