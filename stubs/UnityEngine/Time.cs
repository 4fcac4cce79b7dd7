// Stand-in for the Unity engine's Time: simulated time that the frame driver advances, so runs are
// repeatable and fast; realtimeSinceStartup and the unscaled values follow the same clock.
namespace UnityEngine
{
    public static class Time
    {
        internal static int m_FrameCount;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
        internal static float levelLoadTime;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get { return m_FrameCount; } }

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }
    }
}
