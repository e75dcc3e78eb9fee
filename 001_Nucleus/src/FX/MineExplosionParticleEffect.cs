/*
 * Builds a particle system for a mine blast that emits a small burst of star particles at a given
 * point. The constructor creates the system through the particle manager, adds one emitter built
 * from the star settings, and keeps that emitter in a field. Trigger moves the emitter's point
 * shape and then emits. Each settings method clones its material from GameMedia, so edits to it
 * stay local to this effect.
 */
using PelraFen.Particles;
using Microsoft.Xna.Framework;
using PelraFen;
using PelraFen.Effects;

namespace Nucleus.FX
{
    public class MineExplosionParticleEffect : IParticleSystemConfiguration
    {
        private readonly ParticleSystem _particleSystem;
        private readonly ParticleEmitter _starEmitter;

        public MineExplosionParticleEffect()
        {
            _particleSystem = ParticleSystemsManager.CreateSystem();
            
            ParticleEmitterSettings starEmitterSettings = GetStarEmitterSettings();
            GetRingExplosionSettings();

            _starEmitter = new ParticleEmitter(starEmitterSettings);
            _particleSystem.Emitters.Add(_starEmitter);
        }

        private static ParticleEmitterSettings GetStarEmitterSettings()
        {
            // Cloning leaves the shared star material in GameMedia unchanged when this copy is
            // edited.
            ParticleMaterial material = (ParticleMaterial)GameMedia.StarParticleMaterial.Clone();

            // Stars get no horizontal velocity range (0 to 0), only a vertical one from 1 to 3,
            // and a rotation speed between 0.1 and 0.14. Five are sent per emit, out of at most
            // 100 alive at once.
            return new ParticleEmitterSettings
            {
                Duration = 1500,
                DurationRandomness = 0.5f,
                InitialVelocity = 0.1f,
                MaxColor = Color.FromNonPremultiplied(11, 116, 233, 255),
                MinColor = Color.FromNonPremultiplied(136, 11, 233, 255),
                EmitterVelocitySensitivity = 0f,
                MinHorizontalVelocity = 0f,
                MaxHorizontalVelocity = 0f,
                MinVerticalVelocity = 1f,
                MaxVerticalVelocity = 3f,
                MinStartSize = 300f,
                MaxStartSize = 310,
                MinEndSize = 110,
                MaxEndSize = 10,
                Material = material,
                EmitCount = 5,
                EmitterShape = new PointEmitterShape(),
                EndVelocity = 0f,
                MinRotateSpeed = 0.1f,
                MaxRotateSpeed = 0.14f,
                MaxParticles = 100
            };
        }

        private static ParticleEmitterSettings GetRingExplosionSettings()
        {
            // The ring settings use the round material and a much heavier burst: 500 particles per
            // emit up to a cap of 500, with velocities from 1 to 3 on both axes.
            ParticleMaterial material = (ParticleMaterial) GameMedia.RoundParticleMaterial.Clone();

            return new ParticleEmitterSettings
            {
                Duration = 500,
                DurationRandomness = 0.5f,
                InitialVelocity = 1f,
                MaxColor = Color.FromNonPremultiplied(11, 116, 233, 255),
                MinColor = Color.FromNonPremultiplied(136, 11, 233, 255),
                EmitterVelocitySensitivity = 0f,
                MinHorizontalVelocity = 1f,
                MaxHorizontalVelocity = 3f,
                MinVerticalVelocity = 1f,
                MaxVerticalVelocity = 3f,
                MinStartSize = 30f,
                MinEndSize = 0,
                MaxStartSize = 10.3f,
                MaxEndSize = 0,
                Material = material,
                EmitCount = 500,
                EmitterShape = new PointEmitterShape(),
                EndVelocity = 0f,
                MinRotateSpeed = 0f,
                MaxRotateSpeed = 0f,
                MaxParticles = 500
            };
        }

        public void Trigger(Vector2 position, Vector2 direction)
        {
            // The position is written to the emitter's own PointEmitterShape, which was created in
            // the star settings, so each call moves the burst before emitting.
            _starEmitter.EmitterShape.Position = position;
            _starEmitter.Emit();
        }
    }
}
