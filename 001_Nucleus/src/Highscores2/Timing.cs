using System;
using System.Diagnostics;

namespace Highscores2
{
    public class Timing
    {
        static Stopwatch _timer;
        static long _baseTicks;
        static double _tickScale;

        public static void Init()
        {
            _baseTicks = DateTime.Now.Ticks;
            _timer = Stopwatch.StartNew();
            _tickScale = 10000000/(double) Stopwatch.Frequency; // DateTime ticks per stopwatch tick
        }

        public static long NowTicks { get { return _baseTicks + (long) (_timer.ElapsedTicks*_tickScale); } }

        /// <summary>
        /// Changes the rate at which time accumulates.
        /// </summary>
        /// <param name="mul">Value multiplies current rate of tick accumulation</param>
        public static void AdjustRate(double mul) { _baseTicks = NowTicks; _timer.Restart(); _tickScale *= mul; }

        /// <summary>
        /// Advances the clock by the specified number of ticks.
        /// </summary>
        /// <param name="ticks">The number of ticks to jump the clock ahead</param>
        public static void JumpTime(long ticks) { _baseTicks += ticks; }
    }
}
