using System;
using PelraFen;
using PelraFen.Events;
using PelraFen.Resources;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Nucleus.Entities;
using Nucleus.Events;
using Nucleus.FX;
using Nucleus.Config;


namespace Nucleus.Weapons
{
    /// <summary>
    /// Define the basic behaviour of a weapon that fires projectiles
    /// </summary>
    public abstract class Weapon
    {
        private readonly GameWorld _gameWorld;
        protected int LastFireTime;
        protected int TimeBetweenShots;
        protected int NumBullets = 2;
        protected IParticleSystemConfiguration ProjectileDestroyedEffect;
        protected WeaponSettings Settings;
        private SoundEffect _soundEffect;
        protected float FiringSpeedBoost = 1f;
        protected bool FiredThisFrame = false;

        /// <summary>
        /// Create a new weapon instance
        /// </summary>
        /// <param name="gameWorld"> </param>
        protected Weapon(GameWorld gameWorld)
        {
            _gameWorld = gameWorld;
            _soundEffect = Engine.Instance.LoadContent<SoundEffect>("Sounds\\engine_2");
        }

        public Color GetUpgradeTintColor()
        {
            return Settings.UpgradeTintColor.Value;
        }

        /// <summary>
        /// Turn on the weapon and
        /// subscribe to firing events
        /// </summary>
        public void Activate()
        {
            EventManager.Subscribe<ShipFiringEvent>(FireWeapon);
        }

        /// <summary>
        /// Stop the weapon and
        /// unsubscribe from firing events
        /// </summary>
        public virtual void Deactivate()
        {
            EventManager.Unsubscribe<ShipFiringEvent>(FireWeapon);
        }

        private double _accumulatedTime;

        /// <summary>
        /// Attempt to create a new projectile that will be fired from the ship
        /// </summary>
        /// <param name="obj"> </param>
        protected void FireWeapon(IEvent obj)
        {
            var gameTime = GlobalState.Time;
            if (!CanFire(gameTime))
                return;

            var args = obj as ShipFiringEvent;

            while(_accumulatedTime > Settings.TimeBetweenShots.Value / FiringSpeedBoost)
            {
                Fire(gameTime, GameState.Instance.PlayerInfo.Position, args.Direction);

                _accumulatedTime -= Settings.TimeBetweenShots.Value / FiringSpeedBoost;
                _accumulatedTime = Math.Max(0, _accumulatedTime);
            }
            
            FiredThisFrame = true;
       }

        public virtual bool CanFire(GameTime gameTime)
        {
            if (GameState.Instance.PlayerInfo.IsDead)
                return false;

            _accumulatedTime += gameTime.ElapsedGameTime.TotalMilliseconds;
            if (_accumulatedTime > Settings.TimeBetweenShots.Value / FiringSpeedBoost)
                return true;

            return false;
        }

        public void Upgrade()
        {
            if (NumBullets < Settings.MaxBullets.Value)
                NumBullets++;
        }

        public abstract void PlayDestroyedEffect(Projectile projectile);

        /// <summary>
        /// Create a new projectile that will be fired from the ship
        /// </summary>
        /// <returns> </returns>
        public abstract Projectile CreateProjectile();

        /// <summary>
        /// Set all the component values of a projectile created with the publich CreateProjectile();
        /// </summary>
        /// <param name="projectile"> </param>
        /// <param name="position"> </param>
        /// <param name="direction"> </param>
        /// <param name="projectileIndex"> </param>
        public abstract void InitialiseProjectile(Projectile projectile, Vector2 position, Vector2 direction, int projectileIndex);

        public abstract void ReleaseProjectile(Projectile projectile);

        /// <summary>
        /// Get the spawn position angle and velocity for the projectile that should be about to be fired
        /// </summary>
        public virtual void Fire(GameTime gameTime, Vector2 position, Vector2 direction)
        {
            for (var i = 0; i < NumBullets; i++)
            {
                var projectile = CreateProjectile();
                projectile.Parent = this;
                projectile.Dead = false;
                projectile.SpawnTime = (float)gameTime.TotalGameTime.TotalMilliseconds;
                projectile.ContactDamage = Settings.ProjectileDamage.Value;
                projectile.Position = position;
                projectile.Velocity = (float)Settings.Velocity.Value;
                projectile.Lifetime = Settings.ProjectileLifetime.Value;
                projectile.Direction = direction;

                InitialiseProjectile(projectile, position, direction, i);

                _gameWorld.InsertEntity(projectile);
            }

            PlaySound();

            LastFireTime = (int)gameTime.TotalGameTime.TotalMilliseconds;
        }

        public virtual void PlaySound()
        {
            
        }

        public abstract void Update();

        public void Reset()
        {
            NumBullets = 2;
        }

        public abstract void DrawWeaponEffects();
    }
}
