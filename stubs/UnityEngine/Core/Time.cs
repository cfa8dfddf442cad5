// Stand-in for UnityEngine (the Unity engine): Time, advanced by Host.Frame at a fixed step.
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time;

        public static float time { get { return (float)s_Time; } }
        public static float deltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        /// <summary>
        /// Fixed at Unity's default 0.02 and, unlike Unity's, cannot be set.
        /// </summary>
        public static float fixedDeltaTime { get { return 0.02f; } }

        internal static void Advance(float step)
        {
            frameCount++;
            deltaTime = step * timeScale;
            s_Time += deltaTime;
        }

        internal static void Reset()
        {
            s_Time = 0;
            deltaTime = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }
}
