/*
 * Plain data for one spine point: its position and velocity.
 */
using Microsoft.Xna.Framework;

namespace Nucleus
{
    public struct SpinePoint
    {
        public Vector2 Position;

        public Vector2 Velocity;
    }
}
