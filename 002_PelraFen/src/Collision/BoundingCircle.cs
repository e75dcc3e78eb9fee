/*
 * Tests two circles for overlap by comparing the squared distance between their centres with the
 * squared sum of their radii, which avoids a square root.
 */
using Microsoft.Xna.Framework;

namespace PelraFen.Collision
{
    public class BoundingCircle
    {
        public float Radius { get; set; }
        public Vector2 Position { get; set; }

        public bool Intersects(BoundingCircle collisionCircle)
        {
            float r = Radius + collisionCircle.Radius;

            float difX = Position.X - collisionCircle.Position.X;
            float difY = Position.Y - collisionCircle.Position.Y;
            // The comparison is strict, so circles that just touch do not count. For example,
            // radii 1 and 2 with centres 3 apart give 9 < 9, which is false.
            return difX * difX + difY * difY < r * r;
        }
    }
}
