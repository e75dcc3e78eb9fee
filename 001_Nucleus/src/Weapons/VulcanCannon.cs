/*
 * A weapon whose projectiles each take a ProjectileUpdateComponent from a pool when created and
 * return it when released, so the pooled components are reused across shots. Its settings come
 * from the "VulcanCannon" entry. It draws no destroyed effect or weapon effects and has no
 * per-frame update of its own.
 */
using System;
using Nucleus.Entities;
using Microsoft.Xna.Framework;
using Nucleus.Config;
using Nucleus.FX;
using PelraFen;
using PelraFen.Collision;
using PelraFen.Entities;
using PelraFen.Resources;
using Nucleus.Processes;
using PelraFen.Effects;
using PelraFen.Processes;

namespace Nucleus.Weapons
{
    public class VulcanCannon : Weapon
    {
        private Pool<Projectile, ProjectileUpdateComponent> _updateComponents;
        private IParticleSystemConfiguration _collisionParticleEffect;
        private readonly Vector2 _projectileOrigin;


        public VulcanCannon(GameWorld gameWorld) : base(gameWorld)
        {
            Settings = GameState.Instance.Settings.GetSettings<WeaponSettings>("VulcanCannon");
            _updateComponents = new Pool<Projectile, ProjectileUpdateComponent>(p => new ProjectileUpdateComponent(p));
        }

        public override Projectile CreateProjectile()
        {
            Projectile projectile = Entity<Projectile>.New();
            // ReleaseProjectile must later hand this component back to the same pool.
            projectile.UpdateComponent = _updateComponents.New(projectile);
            return projectile;
        }

        public override void InitialiseProjectile(Projectile projectile, Vector2 position, Vector2 direction, int projectileIndex)
        {
            var sprite = Engine.Instance.LoadContent<Sprite>("Sprites\\VulcanCannonProjectile");
            projectile.Sprite = sprite;

            // Atan2 turns the direction into radians; for example, (0, 1) gives π/2, so the sprite
            // faces straight down the Y axis.
            var rotation = Math.Atan2(direction.Y, direction.X);
            projectile.Rotation = (float)rotation;
        }

        public override void PlayDestroyedEffect(Projectile projectile)
        {
        }

        public override void ReleaseProjectile(Projectile projectile)
        {
            _updateComponents.Release(projectile.UpdateComponent);
        }

        public override void Update()
        {
        }

        public override void DrawWeaponEffects()
        {
        }
    }
}
