/*
 * Plain ray data: a start position, a direction and a length.
 */
using Microsoft.Xna.Framework;

namespace PelraFen.Collision
{
    public struct Ray
    {
        public Vector2 Position;
        public Vector2 Direction;
        public float Length;
    }
}
