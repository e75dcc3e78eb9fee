/*
 * Every instance drives the one static ParticleSystem, which must be assigned before the first
 * Update or Draw; each live instance updates it again.
 */
using PelraFen;
using PelraFen.Particles;
using PelraFen.Renderer;

namespace Nucleus.Entities.ParticleSystems
{
    public class SharedParticleSystem : ParticleSystemEntity
    {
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
