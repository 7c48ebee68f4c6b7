// Stand-in for Unity: UnityEngine.Random, one generator shared by the game, started from the same seed each run.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random ms_random = new System.Random(0);


        // min inclusive, max exclusive; an empty range gives min, as Unity does.
        public static int Range(int min, int max)
        {
            if (max <= min)
            {
                return min;
            }
            return ms_random.Next(min, max);
        }

        // The sequence starts again (between tests).
        internal static void Reset()
        {
            ms_random = new System.Random(0);
        }
    }
}
