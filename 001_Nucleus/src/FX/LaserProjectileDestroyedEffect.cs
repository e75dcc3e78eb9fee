/*
 * Builds one particle system with a single cone-shaped spark emitter. On Trigger, it aims the
 * shared cone along the given direction, moves it to the position and emits a burst. The cone
 * shape is kept as a field, so each trigger can retarget it without rebuilding the emitter or the
 * system.
 */
using PelraFen.Effects;
using PelraFen.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus.FX
{
    public class LaserProjectileDestroyedEffect : IParticleSystemConfiguration
    {
        readonly ParticleSystem _explosionEffect;

        readonly ParticleEmitter _sparksEmitter;

        /// <summary>
        /// Shape shared with the spark emitter's settings, so changing its direction or position
        /// changes where the emitter fires.
        /// </summary>
        readonly ConeEmitterShape _emitterShape;

        public LaserProjectileDestroyedEffect()
        {
            _explosionEffect = ParticleSystemsManager.CreateSystem();

            var sparkParticleMaterial = (ParticleMaterial) GameMedia.SparkParticleMaterial.Clone();
            ParticleEmitterSettings sparkParticleEmitterSettings = GetEmitterSettings(sparkParticleMaterial);
            // The cone is π/4 wide, so sparks spread over 45 degrees around the trigger direction.
            _emitterShape           = new ConeEmitterShape() { ConeWidth = MathHelper.PiOver4 };
            sparkParticleEmitterSettings.EmitterShape = _emitterShape;
            _sparksEmitter                            = new ParticleEmitter(sparkParticleEmitterSettings);
            _explosionEffect.Emitters.Add(_sparksEmitter);
        }

        ParticleEmitterSettings GetEmitterSettings(ParticleMaterial material)
        {
            // Orange sparks between two reds and yellows, drawn with additive blending, so
            // overlapping sparks brighten each other.
            return new ParticleEmitterSettings
                   {
                       Duration             = 500,
                       DurationRandomness   = 0.5f,
                       InitialVelocity      = 1,
                       MaxColor             = Color.FromNonPremultiplied(255, 171, 38, 255),
                       MinColor             = Color.FromNonPremultiplied(255, 84, 38, 255),
                       EmitterVelocitySensitivity = 1f,
                       MinHorizontalVelocity      = 0,
                       MaxHorizontalVelocity      = 0,
                       MinVerticalVelocity        = 1,
                       MaxVerticalVelocity        = 3f,
                       MinStartSize               = 30f,
                       MinEndSize                 = 0f,
                       MaxStartSize               = 10.3f,
                       MaxEndSize                 = 0f,
                       Material                   = material,
                       EmitCount                  = 20,
                       EndVelocity                = 0,
                       MinRotateSpeed             = 0,
                       MaxRotateSpeed             = 0,
                       MaxParticles               = 1000,
                       BlendState                 = BlendState.Additive,
                   };
        }

        public void Trigger(Vector2 position, Vector2 direction)
        {
            // The direction is set once, before emitting, and applies to every emitter that uses
            // this shape.
            _emitterShape.Direction = direction;
            int particleEmitterCounter = _explosionEffect.Emitters.Count;
            // Emits from every emitter in the system; with the single spark emitter built in the
            // constructor, this is one burst.
            for(int i = 0; i < particleEmitterCounter; i++)
            {
                _emitterShape.Position = position;
                _explosionEffect.Emitters[i].Emit();
            }
        }
    }
}
