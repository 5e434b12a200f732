// Stand-in for the engine's Random (part of the headless engine stand-in): a seeded, deterministic generator.
namespace UnityEngine
{
    public static class Random
    {
        private static int s_seed;
        private static System.Random s_generator = new System.Random(0);

        public static int seed
        {
            get { return s_seed; }
            set { s_seed = value; s_generator = new System.Random(value); }
        }

        // min inclusive, max exclusive; an empty range gives min.
        public static int Range(int min, int max)
        {
            return max > min ? s_generator.Next(min, max) : min;
        }

        // Both ends inclusive.
        public static float Range(float min, float max)
        {
            return min + (float)s_generator.NextDouble() * (max - min);
        }
    }
}
