/*
 * Plain holder for the four points P0 to P3 of one path segment.
 */
using Microsoft.Xna.Framework;

namespace PelraFen.Paths
{
    public class PathSegment
    {
        public Vector2 P0 { get; set; }

        public Vector2 P1 { get; set; }

        public Vector2 P2 { get; set; }

        public Vector2 P3 { get; set; }
    }
}
