// Stand-in for UnityEngine.Time (engine host, not rebuilt): frame time advanced by Stubs.Engine in
// fixed steps of 1/60 s, scaled by timeScale; unscaled time advances too. No wall clock.
namespace UnityEngine
{
    public static class Time
    {
        static float scaledDelta, unscaledDelta;
        internal static bool inFixedStep;

        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : scaledDelta; } }
        public static float smoothDeltaTime { get { return scaledDelta; } }
        public static float unscaledDeltaTime { get { return unscaledDelta; } }

        internal static void Advance(float frame)
        {
            frameCount++;
            unscaledDelta = frame;
            scaledDelta = frame * timeScale;
            unscaledTime += frame;
            time += scaledDelta;
        }

        internal static void Reset()
        {
            time = unscaledTime = scaledDelta = unscaledDelta = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}
