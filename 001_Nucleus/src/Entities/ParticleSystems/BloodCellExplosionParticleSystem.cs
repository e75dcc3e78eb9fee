/*
 * Wraps a loaded particle system as an entity that advances it with the global time on each update
 * and draws it through the game camera's transform.
 */
using PelraFen;
using PelraFen.Entities;
using PelraFen.Particles;
using Microsoft.Xna.Framework;

namespace Nucleus.Entities.ParticleSystems
{
    public class BloodCellExplosionParticleSystem : ParticleSystemEntity
    {
        public BloodCellExplosionParticleSystem()
        {
            // The system is stored in a static property, so every construction replaces it and all
            // instances share the most recently assigned one.
            LocalParticleSystem = Engine.Instance.LoadContent<ParticleSystem>("particles/explosionSparks");
        }

        public static ParticleSystem LocalParticleSystem { get; set; }

        public override void Update()
        {
            LocalParticleSystem.Update(GlobalState.Time);
        }

        public override void Draw()
        {
            LocalParticleSystem.Render(GameState.Instance.Camera.Transform );
        }
    }
}
