/*
 * Steers an entity back toward the middle of a circular world. AvoidObstacles projects a probe of
 * fixed length ahead along the current direction. If the probe tip falls outside the world circle,
 * it blends the direction halfway toward the centre. The centre sits at (radius, radius), so the
 * world spans 0 to 2×radius on both axes.
 */
using PelraFen.Collision;
using Microsoft.Xna.Framework;

namespace Nucleus
{
    public class AvoidanceBehaviour
    {
        private readonly CollisionGrid _collisionGrid;
        private readonly float _probeLength;
        private readonly float _worldRadius;
        private Vector2 _probe;
        private Vector2 _worldCenter;

        public AvoidanceBehaviour(CollisionGrid collisionGrid, float probeLength, float worldRadius)
        {
            _collisionGrid = collisionGrid;
            _probeLength = probeLength;
            _worldRadius = worldRadius;
            _worldCenter = new Vector2(worldRadius, worldRadius);
        }

        public Vector2 AvoidObstacles(Vector2 position, Vector2 currentDirection)
        {
            var normalizedDirection = Vector2.Normalize(currentDirection);
            _probe = normalizedDirection*_probeLength;

            var probePosition = position + _probe;
            if (Vector2.Distance(_worldCenter, probePosition) > _worldRadius)
            {
                Vector2 avoidance = _worldCenter - position;
                avoidance.Normalize();
                // The result mixes the unnormalised current direction with a unit vector and is
                // not re-normalised; e.g. current (1,0) with avoidance (0,1) returns (0.5,0.5).
                Vector2.Lerp(ref currentDirection, ref avoidance, 0.5f, out currentDirection);
            }

            return currentDirection;
        }
    }
}
