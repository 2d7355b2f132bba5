// Stand-in for UnityEngine.Random: Range(float,float) includes max, Range(int,int) excludes max,
// value is in [0,1]. Host: InitState(seed) for repeatable runs.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();

        /// <summary>Host: reseed the generator.</summary>
        public static void InitState(int seed) { rng = new System.Random(seed); }

        /// <summary>A float in [0,1], both ends included.</summary>
        public static float value => (float)(rng.Next() / (double)(int.MaxValue - 1));

        /// <summary>A float in [min,max], both ends included.</summary>
        public static float Range(float min, float max) => min + (max - min) * value;

        /// <summary>An int in [min,max): max is excluded; min if max &lt;= min.</summary>
        public static int Range(int min, int max) => max > min ? rng.Next(min, max) : min;
    }
}
