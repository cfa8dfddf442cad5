// Stand-in for UnityEngine (the Unity engine): Random (one seeded generator).
namespace UnityEngine
{
    public static class Random
    {
        static System.Random s_Rng = new System.Random();

        public static void InitState(int seed) { s_Rng = new System.Random(seed); }

        // [0, 1], both ends included as in Unity.
        public static float value { get { return (float)(s_Rng.Next(0x1000001) / (double)0x1000000); } }

        public static int Range(int min, int max) { return max <= min ? min : s_Rng.Next(min, max); }
        public static float Range(float min, float max) { return min + value * (max - min); }
    }
}
