/*
 * A particle-system entity for the jellyfish tail. Its constructor loads the system and adds the
 * entity to the entity render layer; Update advances the system and Draw renders it with the
 * camera transform.
 */
using PelraFen;
using PelraFen.Particles;

namespace Nucleus.Entities.ParticleSystems
{
    public class JellyfishTailParticles : ParticleSystemEntity
    {
        public JellyfishTailParticles()
        {
            ParticleSystem = Engine.Instance.LoadContent<ParticleSystem>("particles/jellyfish_tail");
            GameState.Instance.RenderLayers.EntityLayer.Add(this);
        }
       
        /// <summary>
        /// Static, so all instances share one system, and each new instance replaces it.
        /// </summary>
        public static ParticleSystem ParticleSystem { get; set; }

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
