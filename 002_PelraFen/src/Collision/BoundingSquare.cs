/*
 * Pairs two corner vectors of a box; the constructor stores its first argument in UpperBound and
 * its second in LowerBound.
 */
using Microsoft.Xna.Framework;

namespace PelraFen.Collision
{
    public struct BoundingSquare
    {
        public Vector2 UpperBound;
        public Vector2 LowerBound;

        public BoundingSquare(Vector2 min, Vector2 max)
        {
            UpperBound = min;
            LowerBound = max;
        }
    }
}
