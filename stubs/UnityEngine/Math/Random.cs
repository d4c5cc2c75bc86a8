// Stand-in for Unity's UnityEngine.Random (the engine is not available here), backed by System.Random.
namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random Generator = new System.Random();

        // Inclusive of both ends, like Unity.
        public static float Range(float minInclusive, float maxInclusive)
        {
            float t = Generator.Next(0, 16777217) / 16777216f;
            return minInclusive + (maxInclusive - minInclusive) * t;
        }

        // Excludes max, like Unity; with max < min the result lies in (max, min].
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive)
            {
                return minInclusive;
            }
            if (minInclusive < maxExclusive)
            {
                return (int)(minInclusive + Generator.NextInt64((long)maxExclusive - minInclusive));
            }
            return (int)(maxExclusive + 1 + Generator.NextInt64((long)minInclusive - maxExclusive));
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f)
                    {
                        return v;
                    }
                }
            }
        }
    }
}
