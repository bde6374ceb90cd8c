using System;

namespace RENNONEX.Core.RNG
{
    /// <summary>
    /// Random numbers of the games: min is inclusive, max is exclusive
    /// </summary>
    public static class CasinoRNG
    {
        /// <summary>
        /// A number from min to max - 1 (reel stops, shuffles, picks)
        /// </summary>
        public static int GetNumber(int min, int max)
        {
            // Returns min when min equals max, and throws ArgumentOutOfRangeException when min is
            // greater than max.
            return Random.Shared.Next(min, max);
        }

        /// <summary>
        /// A number from min to max - 1 (effects, positions, chances)
        /// </summary>
        public static int GetNumberRange(int min, int max)
        {
            return Random.Shared.Next(min, max);
        }

        /// <summary>
        /// A fraction from min / 100 up to max / 100 (scales)
        /// </summary>
        public static float GetNumberRangeF(int min, int max)
        {
            // Example: (10, 15) gives 0.10 up to 0.14, never 0.15.
            return GetNumberRange(min, max) / 100f;
        }
    }
}
