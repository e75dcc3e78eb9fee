/*
 * Expanding ring of particles shown when a power-up is collected, lasting Lifetime milliseconds.
 * It drives the emitter of the shared particle system entity named PowerUpFireworksParticles
 * rather than owning particles itself. Each Update widens the ring and triggers that system once.
 */
using PelraFen;
using PelraFen.Entities;
using PelraFen.Particles;
using Nucleus.Entities.ParticleSystems;

namespace Nucleus.Entities
{
    public class PowerUpCollectedEffect : Entity<PowerUpCollectedEffect>
    {
        readonly ParticleSystem _particleSystem;
        readonly ParticleEmitter _emitter;
        float _radius;

        public PowerUpCollectedEffect()
        {
            // Every instance uses the same system and emitter, so Spawn re-centres that emitter
            // for the newest effect.
            _particleSystem = ((ParticleSystemEntity) FindEntity(EntityNames.PowerUpFireworksParticles)).ParticleSystem;
            _emitter = _particleSystem.GetEmitter("Basic Emitter");

            ExpansionSpeed = 1500;
            Lifetime = 700;
        }

        public int Lifetime { get; set; }
        public int ExpansionSpeed { get; set; }

        protected override void ResetInstance()
        {
            base.ResetInstance();

            // Zeroing the radius makes every run start the ring from the centre.
            _radius = 0;
        }

        public override void Spawn()
        {
            base.Spawn();
            _emitter.EmitterShape.Position = Position;

        }

        public override void Update()
        {
            base.Update();

            var elapsed = GlobalState.Time.TotalGameTime;
            // SpawnTime is compared in milliseconds, so the effect dies 700 ms after spawning by
            // default.
            if (elapsed.TotalMilliseconds - SpawnTime > Lifetime)
            {
                Dead = true;
                return;
            }

            // At 1500 units per second and a 16.7 ms frame the radius grows by about 25, so it
            // reaches roughly 1050 by the end of its life.
            _radius += ExpansionSpeed * (float)GlobalState.Time.ElapsedGameTime.TotalSeconds;
            ((DonutEmitterShape)_emitter.EmitterShape).InnerRadius = _radius;
            ((DonutEmitterShape)_emitter.EmitterShape).Radius = _radius + 20;

            _particleSystem.Trigger();
            }
        }
}
