// Stand-in for Unity's UnityEngine.Random: a seedable xorshift128 generator with Unity's ranges
// (int Range excludes max, float Range and value include both ends). EngineHost.Reset re-seeds it
// with DefaultSeed so that tests are repeatable.

namespace UnityEngine
{
    public static class Random
    {
        public const int DefaultSeed = 0;

        private static uint s0, s1, s2, s3;

        /// <summary>
        /// Unity seeds its generator at start-up from an arbitrary value. Here every run starts
        /// from DefaultSeed.
        /// </summary>
        static Random()
        {
            InitState(DefaultSeed);
            EngineHost.Resetting += () => InitState(DefaultSeed);
        }

        public static void InitState(int seed)
        {
            s0 = (uint)seed;
            s1 = s0 * 1812433253u + 1u;
            s2 = s1 * 1812433253u + 1u;
            s3 = s2 * 1812433253u + 1u;
        }

        private static uint Next()
        {
            uint t = s0 ^ (s0 << 11);
            s0 = s1;
            s1 = s2;
            s2 = s3;
            s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
            return s3;
        }

        // A float in [0, 1], both ends included.
        public static float value
        {
            get { return (Next() & 0x7FFFFFu) / 8388607f; }
        }

        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive)
            {
                return (int)(minInclusive + Next() % (uint)((long)maxExclusive - minInclusive));
            }
            if (minInclusive > maxExclusive)
            {
                return (int)(minInclusive - Next() % (uint)((long)minInclusive - maxExclusive));
            }
            return minInclusive;
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (p.sqrMagnitude <= 1f)
                    {
                        return p;
                    }
                }
            }
        }
    }
}
