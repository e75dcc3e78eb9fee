/*
 * Static random source and game time shared across the game; Entity reads Time.
 */
using PelraFen.Utility;
using Microsoft.Xna.Framework;

namespace PelraFen
{
	public static class GlobalState
	{
        public static FastRandom Random { get; set; }

        public static GameTime Time { get; set; }
    }
}
