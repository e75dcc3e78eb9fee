/*
 * Wraps a loaded particle system as an entity that advances it with the global time on each update
 * and renders it through the game camera's transform.
 */
using PelraFen;
using PelraFen.Entities;
using PelraFen.Particles;
using Microsoft.Xna;
using Microsoft.Xna.Framework;

namespace Nucleus.Entities.ParticleSystems
{
    public class JellyfishSharedExplosionParticleSystem : ParticleSystemEntity
    {
        public JellyfishSharedExplosionParticleSystem()
        {
            // The static property is reassigned on each construction, so every instance updates
            // and renders the last system loaded here.
            ParticleSystem = Engine.Instance.LoadContent<PelraFen.Particles.ParticleSystem>("particles/explosionSparks");
        }

        public static PelraFen.Particles.ParticleSystem ParticleSystem { get; set; }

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
