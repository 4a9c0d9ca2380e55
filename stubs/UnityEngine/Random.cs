// Stand-in for Unity's Random: int Range excludes max, float Range includes it, value is in [0, 1].
namespace UnityEngine
{
    public static class Random
    {
        static System.Random generator = new System.Random();

        // Makes the sequence repeatable (tests).
        public static void InitState(int seed) { generator = new System.Random(seed); }

        public static float value { get { return generator.Next(0, 16777217) / 16777216f; } }

        public static float Range(float min, float max) { return min + (max - min) * value; }

        public static int Range(int min, int max) { return max > min ? generator.Next(min, max) : min; }
    }
}
