/*
 * A weapon whose projectiles get their behaviour from a pooled HomingProjectileUpdateComponent.
 * The base Fire calls CreateProjectile, which takes a component from the pool for the new
 * projectile. Fire then sets the common fields and calls InitialiseProjectile, which adds the
 * sprite, a rotation taken from the direction, the seek radius from the "HomingWeapon" settings
 * and the shared trail effect. ReleaseProjectile hands the component back to the pool. The
 * destroyed effect, Update and DrawWeaponEffects do nothing.
 */
using System;
using System.Linq;
using PelraFen;
using PelraFen.Entities;
using PelraFen.Resources;
using Microsoft.Xna.Framework;
using Nucleus.Entities;
using Nucleus.FX;
using Nucleus.Config;

namespace Nucleus.Weapons
{
    public class HomingWeapon : Weapon
    {
        private readonly Pool<Projectile, HomingProjectileUpdateComponent> _updateComponentsPool;
        /// <summary>
        /// One trail effect instance is shared by every projectile this weapon fires.
        /// </summary>
        private readonly IParticleSystemConfiguration _trailEffect;

        public HomingWeapon(GameWorld gameWorld) : base(gameWorld)
        {
            Settings = GameState.Instance.Settings.GetSettings<HomingWeaponSettings>("HomingWeapon");
            // The factory receives the projectile, so each component is built around the
            // projectile it will drive.
            _updateComponentsPool = new Pool<Projectile, HomingProjectileUpdateComponent>(p => new HomingProjectileUpdateComponent(p));
            _trailEffect = new HomingProjectileTrailEffect();
        }

        public override void PlayDestroyedEffect(Projectile projectile)
        {
            
        }

        /// <summary>
        /// Create a new projectile that will be fired from the ship
        /// </summary>
        /// <returns> </returns>
        public override Projectile CreateProjectile()
        {
            var projectile = Entity<Projectile>.New();
            // The component is attached here so that InitialiseProjectile can cast it back and set
            // its fields.
            projectile.UpdateComponent = _updateComponentsPool.New(projectile);
            return projectile;
        }

        /// <summary>
        /// Set all the component values of a projectile created with the publich CreateProjectile();
        /// </summary>
        /// <param name="projectile"> </param>
        /// <param name="position"> </param>
        /// <param name="direction"> </param>
        /// <param name="projectileIndex"> </param>
        public override void InitialiseProjectile(Projectile projectile, Vector2 position, Vector2 direction, int projectileIndex)
        {
            var sprite = Engine.Instance.LoadContent<Sprite>("Sprites\\HomingProjectile");
            projectile.Sprite = sprite;

            // Atan2(y, x) turns the direction into an angle in radians. For example, (1, 0) gives
            // 0 and (0, 1) gives about 1.571.
            var projAngle = Math.Atan2(direction.Y, direction.X);
            projectile.Rotation = (float) projAngle;

            (projectile.UpdateComponent as HomingProjectileUpdateComponent).SeekRadius = (Settings as HomingWeaponSettings).SeekRadius.Value;
            (projectile.UpdateComponent as HomingProjectileUpdateComponent).TrailEffect = (HomingProjectileTrailEffect)_trailEffect;
        }

        public override void ReleaseProjectile(Projectile projectile)
        {
            // Only the update component goes back to the pool. The projectile entity itself is not
            // handled here.
            _updateComponentsPool.Release(projectile.UpdateComponent as HomingProjectileUpdateComponent);
        }

        public override void Update()
        {
            
        }

        public override void DrawWeaponEffects()
        {
            
        }
    }
}
