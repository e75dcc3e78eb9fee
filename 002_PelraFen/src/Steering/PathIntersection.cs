/*
 * Intersection record: hit flag, distance, surface point and normal, and the CircularObstacle
 * involved.
 */
using Microsoft.Xna.Framework;

namespace PelraFen.Steering
{
    struct PathIntersection
    {
        public bool Intersect;
		public float Distance;

		public Vector2 SurfacePoint;
		public Vector2 SurfaceNormal;

        public CircularObstacle Obstacle;
    }
}
