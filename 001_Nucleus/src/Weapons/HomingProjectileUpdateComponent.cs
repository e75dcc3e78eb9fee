/*
 * Steers a projectile toward a target, turning its direction partway toward the target on each
 * update, and then runs the base movement and collision step. Targets are found with an area check
 * of radius SeekRadius around the projectile. A static frame stamp and a static list of claimed
 * targets are shared by every homing projectile. Together they limit target searches across all
 * instances and steer different projectiles toward different targets. TrailEffect must be set
 * before Update, which triggers it on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelraFen;
using PelraFen.Collision;
using PelraFen.Entities;
using PelraFen.Particles;
using Microsoft.Xna.Framework;
using Nucleus.Entities;
using Nucleus.FX;

namespace Nucleus.Weapons
{
    public class HomingProjectileUpdateComponent : ProjectileUpdateComponent
    {
        /// <summary>
        /// A frame-count gap, not a time. It applies to all homing projectiles together because
        /// _lastFrameUpdate is static.
        /// </summary>
        private const int FramesPerUpdate = 5;
        private static int _lastFrameUpdate;

        private IEntity _target;
        private HomingProjectileTrailEffect _trailEffect;

        public HomingProjectileUpdateComponent(Projectile projectile) : base(projectile)
        {
            _gameState = GameState.Instance;
            _collisionGrid = GameState.Instance.World.CollisionGrid;
            _seekTargetAreaCheckResult = new CollisionCheckResult();
            _seekBoundingCircle = new BoundingCircle();
        }

        /// <summary>
        /// Targets claimed by recent searches, so that later searches can prefer an entity no other
        /// projectile has taken.
        /// </summary>
        private static readonly LinkedList<IEntity> CurrentTargets = new LinkedList<IEntity>();

        public HomingProjectileTrailEffect TrailEffect
        {
            get { return _trailEffect; }
            set { _trailEffect = value; }
        }


        public float SeekRadius { get; set; }

        private readonly CollisionGrid _collisionGrid;
        private readonly CollisionCheckResult _seekTargetAreaCheckResult;
        private readonly BoundingCircle _seekBoundingCircle;
        private readonly GameState _gameState;

        public override void Update()
        {
            // Runs before any search, so a stale claim list is cleared before a new target is
            // chosen from it.
            ClearCurrentTargets();

            _seekBoundingCircle.Position = Projectile.Position;
            _seekBoundingCircle.Radius = SeekRadius;

            if (_target == null || (_target.Dead))
                PickNewTarget();

            var oldDir = Projectile.Direction;

            if (_target != null)
            {
                var dir = _target.Position - Projectile.Position;
                dir.Normalize();

                Vector2 interpDir;
                // Turns 10% of the way each update. Example: from (1,0) toward (0,1), the lerp
                // gives (0.9,0.1), which normalizes to about (0.994,0.110), roughly 6.3 degrees.
                Vector2.Lerp(ref oldDir, ref dir, 0.1f, out interpDir);
                interpDir.Normalize();

                Projectile.Direction = interpDir;
                // Rotation is taken from the direction as it was before this turn.
                var angle = Math.Atan2(oldDir.Y, oldDir.X);
                Projectile.Rotation = (float)angle;
            }
            base.Update();

            // The trail is triggered at two points: the current position, and a point ahead along
            // the old direction by half the velocity.
            _trailEffect.Trigger(Projectile.Position, Projectile.Direction);
            _trailEffect.Trigger(Projectile.Position + (oldDir * (Projectile.Velocity / 2)), Projectile.Direction);
        }

        private void ClearCurrentTargets()
        {
            // The list is cleared only when more than FramesPerUpdate frames have passed since the
            // last search by any instance.
            if (_gameState.FrameCounter - _lastFrameUpdate > FramesPerUpdate)
                CurrentTargets.Clear();
        }

        private void PickNewTarget()
        {
            // Example: after a search on frame 100, every homing projectile skips searching until
            // frame 105. A projectile without a target keeps flying straight until then.
            if (_gameState.FrameCounter - _lastFrameUpdate < FramesPerUpdate)
                return;

            _lastFrameUpdate = _gameState.FrameCounter;

            _collisionGrid.AreaCheck(_seekBoundingCircle, Projectile.CollisionFilter, _seekTargetAreaCheckResult);

            if (_seekTargetAreaCheckResult.NumNodes == 0)
                return;

            // The search starts with the first node found and moves on while the candidate is
            // already claimed. If every node is claimed, it ends on the last one anyway.
            _target = _seekTargetAreaCheckResult.ProxyNodes[0].Collidable as IEntity;

            for (var i = 1; (CurrentTargets.Contains(_target)) && i < _seekTargetAreaCheckResult.NumNodes; i++)
                _target = _seekTargetAreaCheckResult.ProxyNodes[i].Collidable as IEntity;

            // The chosen target is claimed so that other projectiles look elsewhere until the list
            // is cleared.
            if (!CurrentTargets.Contains(_target))
                CurrentTargets.AddLast(_target);
        }
    }
}
