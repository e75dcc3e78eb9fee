/*
 * Adds a helper that returns a random direction of length one, used by the particle emitter
 * shapes.
 */
using Microsoft.Xna.Framework;

namespace PelraFen.Utility
{
    /// <summary>
    /// Extra methods for the Vector2 type
    /// </summary>
    public static class Vector2Utility
    {
        /// <summary>
        /// Gets a random point on the unit circle
        /// </summary>
        /// <returns>A random point on the unit circle</returns>
        public static Vector2 GetRandomUnitCircle()
        {
            Vector2 point;

            // NextDouble gives a value in [0, 1), so each coordinate lands in [-1, 1); for
            // example, 0.75 becomes 0.5. Normalizing then scales the point to length one.
            point.X = (float)(GlobalState.Random.NextDouble() * 2.0 - 1.0);
            point.Y = (float)(GlobalState.Random.NextDouble() * 2.0 - 1.0);
            point.Normalize();

            return point;
        }
    }
}
