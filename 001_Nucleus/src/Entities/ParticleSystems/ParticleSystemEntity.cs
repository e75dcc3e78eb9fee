/*
 * Entity that wraps a loaded ParticleSystem so it updates with game time and renders through the
 * camera transform. While spawned it stays in the entity render layer, and Deactivate removes it.
 * Effects look it up by name to trigger its emitters.
 */
using PelraFen;
using PelraFen.Entities;
using PelraFen.Particles;

namespace Nucleus.Entities.ParticleSystems
{
    public class ParticleSystemEntity : Entity<ParticleSystemEntity>
    {
        /// <summary>
        /// Leaves ParticleSystem null, and Update and Draw both need it set.
        /// </summary>
        public ParticleSystemEntity()
        {

        }

        public ParticleSystemEntity(string assetName)
        {
            ParticleSystem = Engine.Instance.LoadContent<ParticleSystem>(assetName);
        }

        public ParticleSystem ParticleSystem { get; protected set; }

        public override void Spawn()
        {
            base.Spawn();
            // Forces the entity alive after base.Spawn, even if it was dead.
            Dead = false;
            GameState.Instance.RenderLayers.EntityLayer.Add(this);
        }

        public override void Deactivate()
        {
            base.Deactivate();
            GameState.Instance.RenderLayers.EntityLayer.Remove(this);
        }

        public override void Release()
        {
        }

        public override void Update()
        {
            ParticleSystem.Update(GlobalState.Time);            
        }

        public override void Draw()
        {
            // Rendering with the camera transform puts particles in world space.
            ParticleSystem.Render(GameState.Instance.Camera.Transform);
        }
    }
}
