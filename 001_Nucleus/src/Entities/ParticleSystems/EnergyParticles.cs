/*
 * An entity that loads the mana particle system and adds itself to the entity render layer when
 * constructed, then each frame updates that system with the game clock and renders it with the
 * camera transform.
 */
using PelraFen;
using PelraFen.Particles;

namespace Nucleus.Entities.ParticleSystems
{
    public class EnergyParticles : ParticleSystemEntity
    {
        public EnergyParticles()
        {
            LocalParticleSystem = Engine.Instance.LoadContent<ParticleSystem>("Particles/mana");

            GameState.Instance.RenderLayers.EntityLayer.Add(this);
        }

        /// <summary>
        /// Static, so one system is shared by every instance and is reachable without one.
        /// </summary>
        public static ParticleSystem LocalParticleSystem { get; private set; }

        public override void Update()
        {
            LocalParticleSystem.Update(GlobalState.Time);
        }

        public override void Draw()
        {
            LocalParticleSystem.Render(GameState.Instance.Camera.Transform);
        }
    }
}
