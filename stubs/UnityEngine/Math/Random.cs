// Stand-in for Unity: UnityEngine.Random, one seedable generator shared by the game.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random ms_random = new System.Random(0);

        // Restarts the sequence, as Unity's Random.seed setter does.
        public static int seed
        {
            set { ms_random = new System.Random(value); }
        }

        // min inclusive, max exclusive; an empty range gives min, as Unity does.
        public static int Range(int min, int max)
        {
            if (max <= min)
            {
                return min;
            }
            return ms_random.Next(min, max);
        }
    }
}
