// Stand-in for the engine's Random (outside library): Range over a fixed-seed System.Random, so runs repeat.
namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random Source = new System.Random(12345);

        // min inclusive, max exclusive; answers min when max <= min.
        public static int Range(int min, int max)
        {
            lock (Source)
            {
                return max > min ? Source.Next(min, max) : min;
            }
        }

        // Both ends inclusive.
        public static float Range(float min, float max)
        {
            double t;
            lock (Source)
            {
                t = Source.Next(0, 16777217) / 16777216.0;
            }
            return (float)(min + (max - min) * t);
        }
    }
}
