/*
 * Fires a fan of projectiles, each followed by a trail entity that draws from one shared trail
 * particle system. The constructor loads settings and assets, starts a repeating process that
 * advances the trail system, and subscribes to boost, upgrade and ship-destroyed events that
 * change FiringSpeedBoost and NumBullets. CreateProjectile takes a pooled update component and
 * ReleaseProjectile returns it. InitialiseProjectile adds the projectile to the entity layer and
 * ReleaseProjectile removes it. While boosted, each update on which the weapon fired drains 2
 * health from the nucleus.
 */
using System;
using PelraFen;
using PelraFen.Entities;
using PelraFen.Events;
using PelraFen.Processes;
using PelraFen.Resources;
using Microsoft.Xna.Framework.Audio;
using Nucleus.Config;
using Nucleus.Entities;
using Nucleus.Events;
using Nucleus.Processes;

namespace Nucleus.Weapons
{
    public class LaserWeapon : Weapon
    {
        readonly Pool<Projectile, ProjectileUpdateComponent> _updateComponents;
        private readonly Sprite _sprite;
        private readonly PelraFen.Particles.ParticleSystem _trailParticleSystem;
        private readonly SoundEffect _soundEffect;
        private readonly Repeat _particleTrailsProcess;

        public LaserWeapon(GameWorld gameWorld) : base(gameWorld)
        {
            Settings = GameState.Instance.Settings.GetSettings<WeaponSettings>("LaserWeapon");
            // Update components are pooled; each one taken in CreateProjectile goes back in
            // ReleaseProjectile.
            _updateComponents = new Pool<Projectile, ProjectileUpdateComponent>(p => new ProjectileUpdateComponent(p));
            _sprite = Engine.Instance.LoadContent<Sprite>("Sprites\\LaserProjectile");
            _soundEffect = Engine.Instance.LoadContent<SoundEffect>("sounds/laser");
            _trailParticleSystem = Engine.Instance.LoadContent<PelraFen.Particles.ParticleSystem>("Particles/LaserProjectileTrail");

            // The trail system is advanced by this repeating process and also in Update.
            // Deactivate cancels the process.
            _particleTrailsProcess = Repeat.Create(UpdateParticleTrails, 16);
            ProcessManager.Attach(_particleTrailsProcess);

            EventManager.Subscribe<WeaponBoostEvent>(BoostWeaponFireRate);
            EventManager.Subscribe<WeaponBoostDeactivatedEvent>(RestoreWeaponFireRate);
            EventManager.Subscribe<WeaponUpgradePickedUpEvent>(WeaponUpgradePickedUp);
            EventManager.Subscribe<ShipDestroyedEvent>(ResetWeaponPowerUpLevel);
        }

        public override void Deactivate()
        {
            base.Deactivate();
            _particleTrailsProcess.Cancel();
        }

        private void ResetWeaponPowerUpLevel(IEvent obj)
        {
            // Losing the ship drops the fan back to two projectiles.
            NumBullets = 2;
        }

        private void WeaponUpgradePickedUp(IEvent obj)
        {
            Upgrade();
        }

        private void BoostWeaponFireRate(IEvent obj)
        {
            FiringSpeedBoost = 1.4f;
        }

        private void RestoreWeaponFireRate(IEvent obj)
        {
            FiringSpeedBoost = 1f;
        }

        private void UpdateParticleTrails()
        {
            _trailParticleSystem.Update(GlobalState.Time);
        }

        public override void PlayDestroyedEffect(Projectile projectile)
        {
        }

        public override Projectile CreateProjectile()
        {
            var projectile = Entity<Projectile>.New();
            projectile.UpdateComponent = _updateComponents.New(projectile);

            return projectile;
        }

        public override void InitialiseProjectile(Projectile projectile, Microsoft.Xna.Framework.Vector2 position, Microsoft.Xna.Framework.Vector2 direction, int projectileIndex)
        {
            projectile.Sprite = _sprite;

            // spawn a particle trail
            var particleTrail = Entity<TrailParticleEntity>.New();
            // The trail starts at the projectile's position, uses the shared trail system at 50
            // particles per second and is spawned through a SpawnEntityEvent.
            particleTrail.Position = projectile.Position;
            particleTrail.ParticleSystem = _trailParticleSystem;
            particleTrail.ParticlesPerSecond = 50;
            projectile.Trail = particleTrail;
            var spawnParticleSystemEvent = EventBase<SpawnEntityEvent>.New();
            spawnParticleSystemEvent.Entity = particleTrail;
            EventManager.RaiseEvent(spawnParticleSystemEvent); 


            var projectileRadians = Math.Atan2(direction.Y, direction.X);

            if (projectileRadians > Math.PI * 2)
            {
                projectileRadians -= Math.PI * 2;
            }

            // Spreads the fan symmetrically around the aim. With NumBullets 2, indices 0 and 1 get
            // -0.05 and +0.05 radians; with 3 they get -0.1, 0 and +0.1.
            var angleToChange = 0.1f * projectileIndex;
            angleToChange -= 0.05f * (NumBullets - 1);

            // Rebuilding the direction from cos and sin gives a unit vector at the offset angle.
            projectile.Direction = new Microsoft.Xna.Framework.Vector2
                                       {
                                           X = (float) Math.Cos(projectileRadians + angleToChange),
                                           Y = (float) Math.Sin(projectileRadians + angleToChange)
                                       };


            // Added to the render layer here and removed in ReleaseProjectile.
            GameState.Instance.RenderLayers.EntityLayer.Add(projectile);
        }

        public override void PlaySound()
        {
            _soundEffect.Play();
        }

        public override void ReleaseProjectile(Projectile projectile)
        {
            _updateComponents.Release(projectile.UpdateComponent);
            GameState.Instance.RenderLayers.EntityLayer.Remove(projectile);
            
        }

        public override void Update()
        {
            _trailParticleSystem.Update(GlobalState.Time);
            // The energy check must run before FiredThisFrame is cleared, or a shot fired this
            // frame would never be charged.
            UseEnergyIfInBoostMode();
            FiredThisFrame = false;
        }

        private void UseEnergyIfInBoostMode()
        {
            // Boost mode is any FiringSpeedBoost other than 1, compared with an epsilon because
            // the value is a float.
            if (Math.Abs(FiringSpeedBoost - 1f) > float.Epsilon &&
                FiredThisFrame)
            {
                GameState.Instance.Nucleus.DecreaseHealth(2);
            }
        }

        public override void DrawWeaponEffects()
        {
            _trailParticleSystem.Render(GameState.Instance.Camera.Transform);
        }
    }
}
