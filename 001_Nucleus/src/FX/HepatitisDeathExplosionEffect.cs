/*
 * Builds a spark burst that uses a single emitter. The constructor creates a system from the
 * particle manager, clones the spark material, and builds an emitter on a point shape that it
 * keeps in a field. Trigger moves that shape to the given position and then emits from each
 * emitter in the system, so a burst appears wherever it is called.
 */
using PelraFen;
using PelraFen.Effects;
using PelraFen.Particles;
using Microsoft.Xna.Framework;

namespace Nucleus.FX
{
    public class HepatitisDeathExplosionEffect : IParticleSystemConfiguration
    {
        private readonly ParticleSystem _explosionEffect;
        private readonly ParticleEmitter _sparksEmitter;
        private readonly IParticleEmitterShape _emitterShape;

        public HepatitisDeathExplosionEffect()
        {
            _explosionEffect = ParticleSystemsManager.CreateSystem();
            // Cloning keeps edits to this material from reaching the spark material in GameMedia.
            ParticleMaterial material = (ParticleMaterial) GameMedia.SparkParticleMaterial.Clone();
            _emitterShape = new PointEmitterShape();

            // The shape field is assigned above, so the settings capture this instance's shape,
            // which Trigger later moves.
            ParticleEmitterSettings sparkEmitterSettings = GetSparkEmitterSettings(material);

            _sparksEmitter = new ParticleEmitter(sparkEmitterSettings);
            _explosionEffect.Emitters.Add(_sparksEmitter);
        }

        private ParticleEmitterSettings GetSparkEmitterSettings(ParticleMaterial material)
        {
            return new ParticleEmitterSettings
            {
                Duration = 500,
                DurationRandomness = 0.5f,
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
                EmitterShape = _emitterShape,
                EndVelocity = 0f,
                MinRotateSpeed = 0f,
                MaxRotateSpeed = 0f,
                MaxParticles = 500
            };
        }

        public void Trigger(Vector2 position, Vector2 direction)
        {
            for (int emitterCount = _explosionEffect.Emitters.Count, i = 0; i < emitterCount; i++)
            {
                // This is the shape the spark emitter was built with, so setting it here moves the
                // burst before Emit runs.
                _emitterShape.Position = position;
                _explosionEffect.Emitters[i].Emit();
            }
        }
    }
}
