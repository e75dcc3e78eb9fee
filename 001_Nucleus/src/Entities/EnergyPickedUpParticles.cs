/*
 * Plays the energy pick-up particle effect. The constructor loads it into a static particle system
 * and registers the instance on the entity layer. Update and Draw then advance and render that
 * shared system.
 */
using PelraFen;
using PelraFen.Entities;
using PelraFen.Particles;

namespace Nucleus.Entities
{
	public class EnergyPickedUpParticles : Entity<EnergyPickedUpParticles>
	{
		public EnergyPickedUpParticles()
		{
			ParticleSystem = Engine.Instance.LoadContent<ParticleSystem>("Particles/energyPickUp");

			GameState.Instance.RenderLayers.EntityLayer.Add(this);
		}

		/// <summary>
		/// This is static, so each new instance replaces it for all instances.
		/// </summary>
		public static ParticleSystem ParticleSystem { get; private set; }

		public override void Update()
		{
			ParticleSystem.Update(GlobalState.Time);
		}

		public override void Draw()
		{
			ParticleSystem.Render(GameState.Instance.Camera.Transform);
		}
	}
}
