/*
 * A fast xorshift128 pseudo-random generator with System.Random's bounds: upper bounds are
 * exclusive and NextDouble lies in [0, 1).
 */
using System;

namespace PelraFen.Utility
{
    public class FastRandom
    {
        /// <summary>
        /// One over 2^31, so the largest masked value, 2147483647, maps just below 1 and NextDouble
        /// stays in [0, 1).
        /// </summary>
        private const double RealUnitInt = 1.0 / (int.MaxValue + 1.0);

        private uint _x, _y, _z, _w;

        public FastRandom() : this(Environment.TickCount)
        {
        }

        public FastRandom(int seed)
        {
            _x = (uint)seed;
            _y = 842502087;
            _z = 3579807591;
            _w = 273326509;
        }

        public int Next(int maxValue)
        {
            return (int)(NextDouble() * maxValue);
        }

        public int Next(int minValue, int maxValue)
        {
            // The subtraction in long keeps a wide span from overflowing: Next(int.MinValue,
            // int.MaxValue) spans 4294967295.
            return minValue + (int)(NextDouble() * ((long)maxValue - minValue));
        }

        public double NextDouble()
        {
            var t = _x ^ (_x << 11);
            _x = _y;
            _y = _z;
            _z = _w;
            _w = (_w ^ (_w >> 19)) ^ (t ^ (t >> 8));
            // Masking off the top bit leaves a non-negative value from 0 to 2147483647.
            return RealUnitInt * (int)(0x7FFFFFFF & _w);
        }
    }
}
