/*
 * Builds a particle system for cell effects from a cloned material and exposes it as CellEffect.
 * Emitter settings come from helper methods that share one circle emitter shape and one blend
 * state. Because the shape is shared, moving it in Trigger moves where every emitter spawns.
 */
using PelraFen.Effects;
using PelraFen.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nucleus.Entities.ParticleSystems;

namespace Nucleus.FX
{
    public class PetriDishParticleEffect : IParticleSystemConfiguration
    {
        private readonly ParticleSystem _effect;

        private readonly ParticleEmitter _backgroundEmitter;
        private readonly ParticleEmitter _foregroundEmitter;
        /// <summary>
        /// Shared by every emitter's settings, so its Position is the spawn centre for all of them
        /// at once.
        /// </summary>
        private readonly CircleAreaEmitterShape _emitterShape;
        private readonly BlendState             _blend;

        public PetriDishParticleEffect()
        {
            _effect = new ParticleSystem();

            var backgroundMaterial = (ParticleMaterial)GameMedia.PetriDishBackgroundParticleMaterial.Clone();
            var foregroundMaterial = (ParticleMaterial)GameMedia.PetriDishCellEffectParticleMaterial.Clone();

            // Radius 2000 around (1000, 1000) at construction; Trigger overwrites Position before
            // each emit.
            _emitterShape = new CircleAreaEmitterShape
            {
                Radius   = 2000,
                Position = new Vector2(1000)
            };

            var additiveBlend = new BlendState
            {
                ColorSourceBlend = Blend.One,
                ColorDestinationBlend = Blend.One,
                ColorBlendFunction = BlendFunction.Add,
                AlphaSourceBlend = Blend.One,
                AlphaDestinationBlend = Blend.DestinationAlpha
            };
            // This blend state is handed to every emitter's settings. The built-in additive state
            // adds alpha-weighted source colour onto what is already drawn, so overlapping
            // particles brighten.
            _blend = BlendState.Additive;

            // foreground emitter
            _foregroundEmitter = new ParticleEmitter(GetForegroundEmitterSettings(foregroundMaterial));
            // This is the emitter whose Emit is called by Trigger.
            _effect.Emitters.Add(_foregroundEmitter);
        }

        public ParticleSystem CellEffect
        {
            get { return _effect; }
        }

        /// <summary>
        /// White particles with a constant size of 256, lasting about 20000 with 0.5 randomness,
        /// emitted one at a time and capped at 5000 live particles.
        /// </summary>
        private ParticleEmitterSettings GetBackgroundEmitterSettings(ParticleMaterial material)
        {
            return new ParticleEmitterSettings
                   {
                       Duration                  = 20000,
                       DurationRandomness        = 0.5f,
                       InitialVelocity           = 0.00002f,
                       MaxColor                  = Color.White,
                       MinColor                  = Color.White,
                       EmitterVelocitySensitivity = 1,
                       MinHorizontalVelocity     = 0,
                       MaxHorizontalVelocity     = 0,
                       MinVerticalVelocity       = 1,
                       MaxVerticalVelocity       = 3,
                       MinStartSize              = 256,
                       MaxStartSize              = 256,
                       MinEndSize                = 256,
                       MaxEndSize                = 256,
                       Material                  = material,
                       EmitCount                 = 1,
                       EmitterShape              = _emitterShape,
                       EndVelocity               = 1,
                       MinRotateSpeed            = -0.00001f,
                       MaxRotateSpeed            = 0.00001f,
                       MaxParticles              = 5000,
                       BlendState                = _blend
                   };
        }

        /// <summary>
        /// Unlike the background settings, these particles vary more in lifetime (randomness 1.5)
        /// and start faster (0.00005). They grow from a start size of 256–350 to an end size of
        /// 500–700, and they rotate at up to ±0.00005.
        /// </summary>
        private ParticleEmitterSettings GetForegroundEmitterSettings(ParticleMaterial material)
        {
            return new ParticleEmitterSettings
                   {
                       Duration                  = 20000,
                       DurationRandomness        = 1.5f,
                       InitialVelocity           = 0.00005f,
                       MaxColor                  = Color.White,
                       MinColor                  = Color.White,
                       EmitterVelocitySensitivity = 1,
                       MinHorizontalVelocity     = 0,
                       MaxHorizontalVelocity     = 0,
                       MinVerticalVelocity       = 1,
                       MaxVerticalVelocity       = 3,
                       MinStartSize              = 256,
                       MaxStartSize              = 350,
                       MinEndSize                = 500,
                       MaxEndSize                = 700,
                       Material                  = material,
                       EmitCount                 = 1,
                       EmitterShape              = _emitterShape,
                       EndVelocity               = 1,
                       MinRotateSpeed            = -0.00005f,
                       MaxRotateSpeed            = 0.00005f,
                       MaxParticles              = 5000,
                       BlendState                = _blend
                   };
        }



        /// <summary>
        /// Because the shape is shared, every emitter spawns around the given position; each
        /// emitter gets one Emit call per Trigger.
        /// </summary>
        public void Trigger(Vector2 position, Vector2 direction)
        {
            for (var i = 0; i < CellEffect.Emitters.Count; i++)
            {
                _emitterShape.Position = position;
                CellEffect.Emitters[i].Emit();
            }
        }
    }
}
