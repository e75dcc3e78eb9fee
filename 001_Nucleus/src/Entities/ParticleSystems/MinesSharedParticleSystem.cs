/*
 * Holds the flare and collapse particle systems used by mine explosions. Both are loaded into
 * static properties when the entity is constructed, and the entity registers itself on the entity
 * layer. It then updates and renders both systems every frame.
 */
using PelraFen;
using PelraFen.Entities;
using PelraFen.Particles;

namespace Nucleus.Entities.ParticleSystems
{
	// Particle System shared between mines
	public class MinesSharedParticleSystem : ParticleSystemEntity
	{
		public MinesSharedParticleSystem()
		{
			FlareParticleSystem = Engine.Instance.LoadContent<ParticleSystem>("particles/mineExplosionFlare");
			CollapseParticleSystem = Engine.Instance.LoadContent<ParticleSystem>("particles/mineExplosionCollapse");

			GameState.Instance.RenderLayers.EntityLayer.Add(this);
		}

		/// <summary>
		/// These are static so that mines can emit into them without owning a system; constructing
		/// another instance reloads both.
		/// </summary>
		public static ParticleSystem FlareParticleSystem { get; private set; }
		public static ParticleSystem CollapseParticleSystem { get; private set; }

		public override void Update()
		{
			FlareParticleSystem.Update(GlobalState.Time);
			CollapseParticleSystem.Update(GlobalState.Time);
		}

		public override void Draw()
		{
			FlareParticleSystem.Render(GameState.Instance.Camera.Transform);
			CollapseParticleSystem.Render(GameState.Instance.Camera.Transform);
		}
	}
}
