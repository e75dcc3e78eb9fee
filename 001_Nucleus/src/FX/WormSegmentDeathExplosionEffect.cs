/*
 * Builds the particle effect for a worm segment's death. The constructor creates a particle system
 * with one emitter that emits from a point shape, using a copy of the shared worm explosion
 * material. Trigger moves that point to the given position and fires a burst from each emitter.
 */
using PelraFen.Effects;
using PelraFen.Entities;
using PelraFen.Particles;
using Microsoft.Xna.Framework;

namespace Nucleus.FX
{
	public class WormSegmentDeathExplosionEffect : IParticleSystemConfiguration
	{
		private readonly ParticleSystem _explosionEffect;

		private readonly ParticleEmitter _emitter;
		private readonly PointEmitterShape _pointEmitterShape;

		public WormSegmentDeathExplosionEffect()
		{
			_explosionEffect = ParticleSystemsManager.CreateSystem();

			// The emitter is given a clone, not the shared GameMedia material itself.
			ParticleMaterial material = (ParticleMaterial)GameMedia.WormExplosionParticleMaterial.Clone();

			_pointEmitterShape = new PointEmitterShape();

			// Settings are built after the point shape exists, because the settings refer to it.
			ParticleEmitterSettings emitterSettings = GetEmitterSettings(material);

			_emitter = new ParticleEmitter(emitterSettings);

			_explosionEffect.Emitters.Add(_emitter);
		}

		private ParticleEmitterSettings GetEmitterSettings(ParticleMaterial material)
		{
			return new ParticleEmitterSettings
			{
				Duration = 500,
				DurationRandomness = 0.5f,
				MaxColor = new Color(24, 81, 223, 255),
				MinColor = new Color(61, 92, 170, 255),

				EmitterVelocitySensitivity = 1,

				MinHorizontalVelocity = .6f,
				MaxHorizontalVelocity = .4f,

				MinVerticalVelocity = 1,
				MaxVerticalVelocity = 3,

				MinStartSize = 30f,
				MinEndSize = 0f,
				MaxStartSize = 35.3f,
				MaxEndSize = 0f,

				Material = material,
				EmitCount = 30,
				EmitterShape = _pointEmitterShape,
				EndVelocity = 0,
				MinRotateSpeed = 0,
				MaxRotateSpeed = 0,
				MaxParticles = 500
			};
		}

		/// <summary>
		/// Every emitter reads the same point shape, so setting its position before each Emit
		/// places all bursts at the given position; each Emit gives EmitCount (30) particles.
		/// </summary>
		public void Trigger(Vector2 position, Vector2 direction)
		{
			int numEmitters = _explosionEffect.Emitters.Count;
			for (var i = 0; i < numEmitters; i++)
			{
				_pointEmitterShape.Position = position;
				_explosionEffect.Emitters[i].Emit();
			}
		}
	}
}
