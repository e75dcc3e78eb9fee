/*
 * Advances a projectile each frame and handles its collisions. It moves the projectile along its
 * direction, keeps the collision circle at its position, and destroys it once its lifetime has
 * passed. It also bounces it off the inside of the circular world boundary. Finally it sweeps
 * ahead for entity hits: the first entity hit is told about the projectile, and then the
 * projectile handles a collision of its own.
 */
using System;
using PelraFen;
using PelraFen.Collision;
using PelraFen.Entities;
using PelraFen.Particles;
using Microsoft.Xna.Framework;
using Nucleus.Entities;
using Ray = PelraFen.Collision.Ray;

namespace Nucleus.Weapons
{
    public class ProjectileUpdateComponent
    {
        protected readonly Projectile Projectile;
        /// <summary>
        /// A single result object is reused for every sweep rather than allocated each frame.
        /// </summary>
        private readonly CollisionCheckResult _collisionCheckResult;

        public ProjectileUpdateComponent(Projectile projectile)
        {
            Projectile = projectile;
            _collisionCheckResult = new CollisionCheckResult();
        }

        public virtual void Update()
        {
            UpdatePosition();
            IsReadyForRetirement();
            HasCollidedWithWorld();
            CheckEntityCollisions(Projectile.CollisionCircle, Projectile.CollisionFilter);
        }

        public void UpdatePosition()
        {
            // Example: with velocity 600 and a frame of 1/60 s, the projectile moves 600 × 1/60 =
            // 10 times Direction.
            Projectile.Position = Projectile.Position + (Projectile.Direction*(Projectile.Velocity*(float) GlobalState.Time.ElapsedGameTime.TotalSeconds));
            Projectile.CollisionCircle.Position = Projectile.Position;
        }

        public void CheckEntityCollisions(BoundingCircle collisionCircle, CollisionFilter collisionFilter)
        {
            var collisionGrid = GameState.Instance.World.CollisionGrid;
 
            //This will sweep along the way and maybe find collisions.
            collisionGrid.SweepSphere(
                new Ray
                    {
                        Position = Projectile.Position,
                        Direction = Projectile.Direction,
                        Length = ((Projectile.Velocity/2)*(float)GlobalState.Time.ElapsedGameTime.TotalSeconds)
                    }, collisionCircle.Radius, collisionFilter, _collisionCheckResult);

            if (_collisionCheckResult.NumNodes == 0)
                return;

            // Only the first node in the result is notified, with the projectile as the
            // collidable.
            _collisionCheckResult.ProxyNodes[0].Collidable.HandleCollision(new CollisionInfo
            {
                Collidable = Projectile,
                Direction = Projectile.Direction, 
                Position = Projectile.Position
            });

            // The projectile is then given an empty CollisionInfo, so it is not told what it hit.
            Projectile.HandleCollision(new CollisionInfo());
        }


        public void HasCollidedWithWorld()
        {
            var center = GameState.Instance.World.WorldCenter;

            float dist;
            var position = Projectile.Position;
            Vector2.Distance(ref position, ref center, out dist);

            // The boundary sits 10 units inside WorldRadius. newDir is the unit vector pointing
            // inward, toward the centre.
            if (dist > GameState.Instance.World.WorldRadius - 10)
            {
                var newDir = GameState.Instance.World.WorldCenter - Projectile.Position;
                newDir.Normalize();

                // Example: with radius 1000, the centre at the origin and the projectile at
                // (995,0) heading (1,0), newDir is (-1,0). The direction reflects to (-1,0), and
                // the position is pulled back to (990,0).
                Projectile.Direction = Vector2.Reflect(Projectile.Direction, newDir);
                Projectile.Position = center - newDir * (GameState.Instance.World.WorldRadius - 10);
            }
        }

        public void IsReadyForRetirement()
        {
            var time = GlobalState.Time;

            // Lifetime is in milliseconds, measured from SpawnTime in total game time.
            if (time.TotalGameTime.TotalMilliseconds - Projectile.SpawnTime > Projectile.Lifetime)
                Projectile.Destroy();
        }
    }
}
