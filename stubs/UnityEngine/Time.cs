// Stand-in for UnityEngine.Time: time from the frame loop.
namespace UnityEngine
{
    public static class Time
    {
        internal static float s_LevelLoadTime;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float timeSinceLevelLoad { get { return time - s_LevelLoadTime; } }

        internal static void Advance(float delta)
        {
            frameCount++;
            unscaledDeltaTime = delta;
            // Unity caps deltaTime at Time.maximumDeltaTime, while this stub takes any delta
            // unclamped.
            deltaTime = delta * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledDeltaTime = s_LevelLoadTime = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }
}
