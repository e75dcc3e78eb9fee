/*
 * Wraps the power-up fireworks particle system as an entity. It joins the entity render layer on
 * construction and, when drawn, renders its particles with the camera transform.
 */
using PelraFen;
using PelraFen.Particles;
using Nucleus.Events;

namespace Nucleus.Entities.ParticleSystems
{
    public class PowerUpFireworksParticleSystem : ParticleSystemEntity
    {
        public PowerUpFireworksParticleSystem()
        {
            ParticleSystem = Engine.Instance.LoadContent<ParticleSystem>("particles/powerUpFireworks");
            GameState.Instance.RenderLayers.EntityLayer.Add(this);
        }

        public override void Update()
        {
            base.Update();
        }

        public override void Draw()
        {
            ParticleSystem.Render(GameState.Instance.Camera.Transform);
        }
    }
}
