/*
 * Plain data for one circle: position, scale, rotation and start time.
 */
using Microsoft.Xna.Framework;

namespace Nucleus
{
    public struct DeathCircle
    {
        public Vector2 Position;

        public float Scale;

        public float StartTime;

        public float Rotation;
    }
}
