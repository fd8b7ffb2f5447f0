// Stand-in for Unity: UnityEngine.Random (int Range excludes max, float Range includes it).
namespace UnityEngine
{
    public static class Random
    {
        static readonly System.Random rng = new System.Random();

        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);

        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);

        public static float value => (float)(rng.Next(0, 16777217) / 16777216.0);
    }
}
