/*
 * Gives each instance its own particle system with one emitter that uses a clone of the homing
 * projectile particle material. Trigger moves the shared cone shape to the given position and
 * direction and emits, so each call leaves one particle that starts at size 30, shrinks to nothing
 * over 500 ms and is drawn additively in yellow to orange.
 */
using PelraFen.Effects;
using PelraFen.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus.FX
{
    public class HomingProjectileTrailEffect : IParticleSystemConfiguration
    {
        private readonly ParticleSystem _trailParticleSystem;
        private readonly ParticleEmitter _emitter;
        private readonly ConeEmitterShape _emitterShape;

        public HomingProjectileTrailEffect()
        {
            _trailParticleSystem = ParticleSystemsManager.CreateSystem();
            // Each instance works on its own clone instead of the GameMedia material.
            var materialCopy = (ParticleMaterial)GameMedia.HomingProjectileParticleMaterial.Clone();
            _emitterShape = new ConeEmitterShape
                {
                    ConeWidth = 0.1f,
                };
            var emitterSettings = GetEmitterSettings(materialCopy);
            _emitter = new ParticleEmitter(emitterSettings);
            _trailParticleSystem.Emitters.Add(_emitter);
        }

        /// <summary>
        /// _emitterShape must already be assigned, because the settings capture it as EmitterShape.
        /// </summary>
        private ParticleEmitterSettings GetEmitterSettings(ParticleMaterial material)
        {
            return new ParticleEmitterSettings
                {
                    Duration = 500,
                    DurationRandomness = 0.0f,
                    EmitterVelocitySensitivity = 1.0f,
                    InitialVelocity = 0.0001f,
                    MaxColor = Color.FromNonPremultiplied(255, 249, 81, 255),
                    MinColor = Color.FromNonPremultiplied(255, 200, 41, 255),
                    MinHorizontalVelocity = 0.0f,
                    MaxHorizontalVelocity = 0.0f,
                    MinVerticalVelocity = 1.0f,
                    MaxVerticalVelocity = 3.0f,
                    MinStartSize = 30.0f,
                    MaxStartSize = 30.0f,
                    MinEndSize = 0.0f,
                    MaxEndSize = 0.0f,
                    Material = material,
                    EmitCount = 1,
                    EmitterShape = _emitterShape,
                    EndVelocity = 0.0f,
                    MinRotateSpeed = 0.0f,
                    MaxRotateSpeed = 0.0f,
                    MaxParticles = 9000,
                    BlendState = BlendState.Additive
                };
        }

        public void Trigger(Vector2 position, Vector2 direction)
        {
            int numEmitters = _trailParticleSystem.Emitters.Count;
            for (int i = 0; i < numEmitters; i++)
            {
                // The constructor adds one emitter, so one Emit runs per call; every emitter in
                // the system would share this one shape.
                _emitterShape.Position = position;
                _emitterShape.Direction = direction;
                _trailParticleSystem.Emitters[i].Emit();
            }
        }
    }
}
