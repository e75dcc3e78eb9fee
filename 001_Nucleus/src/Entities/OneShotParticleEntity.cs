/*
 * Fires a particle system once at the entity's position and then marks the entity dead after
 * Lifetime milliseconds. The first Update moves the emitters, triggers the system and stamps the
 * game time. Later updates compare the elapsed milliseconds against Lifetime. ResetInstance clears
 * that state so a reused instance fires again. Spawn and Deactivate add the entity to the entity
 * render layer and remove it.
 */
using PelraFen;
using PelraFen.Entities;
using PelraFen.Particles;

namespace Nucleus.Entities
{
    public class OneShotParticleEntity:Entity<OneShotParticleEntity>
    {
        public ParticleSystem ParticleSystem { get; set; }

        public int Lifetime { get; set; }

        public bool RenderParticles { get; set; }

        private bool _hasFired;
        /// <summary>
        /// Game time, in milliseconds, at which the system was triggered.
        /// </summary>
        private double _triggerTime;

        protected override void ResetInstance()
        {
            base.ResetInstance();
            _triggerTime = 0;
            _hasFired = false;
        }

        public override void Spawn()
        {
            base.Spawn();
            GameState.Instance.RenderLayers.EntityLayer.Add(this);
        }

        public override void Deactivate()
        {
            base.Deactivate();
            GameState.Instance.RenderLayers.EntityLayer.Remove(this);
        }
         
        public override void Update()
        {
            base.Update();

            if (_hasFired)
            {
                var currentTime = GlobalState.Time.TotalGameTime;
                // For a trigger at 5000 ms with Lifetime 1000, Dead is set on the first update
                // after 6000 ms.
                if (currentTime.TotalMilliseconds - _triggerTime > Lifetime)
                {
                    Dead = true;
                }
            }
            else
            {
                _hasFired = true;
                _triggerTime = GlobalState.Time.TotalGameTime.TotalMilliseconds;
                foreach (var emitter in ParticleSystem.Emitters)
                {
                    // ParticleSystem must be assigned before the first Update, because every
                    // emitter is moved to the entity's current position here.
                    emitter.EmitterShape.Position = Position;
                }
                ParticleSystem.Trigger();
            }
        }

        public override void Draw()
        {
            // When RenderParticles is false the entity draws nothing.
            if (RenderParticles)
            {
                ParticleSystem.Render(GameState.Instance.Camera.Transform);
            }
        }
    }
}
