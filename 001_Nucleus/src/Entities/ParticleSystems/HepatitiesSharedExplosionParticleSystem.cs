/*
 * Loads a particle system into a static property on construction, so each new instance replaces
 * the shared system. The instance adds itself to the entity render layer, advances the system with
 * global time in Update and renders it through the camera in Draw.
 */
using PelraFen;
using PelraFen.Entities;
using PelraFen.Particles;

namespace Nucleus.Entities.ParticleSystems
{
    public class HepatitiesSharedExplosionParticleSystem : ParticleSystemEntity
    {
        public static ParticleSystem ParticleSystem { get;set; }

        public HepatitiesSharedExplosionParticleSystem()
        {
            ParticleSystem = Engine.Instance.LoadContent<ParticleSystem>("particles/hepatitisExplosion");
            GameState.Instance.RenderLayers.EntityLayer.Add(this);
        }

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
