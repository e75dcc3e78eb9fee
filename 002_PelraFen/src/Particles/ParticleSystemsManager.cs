/*
 * Keeps one static list of particle systems, shared by every manager instance and by CreateSystem,
 * and forwards Update and Render to each system in list order.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace PelraFen.Particles
{
    public class ParticleSystemsManager
    {
        static List<ParticleSystem> _particleSystems = new List<ParticleSystem>();
        
        public static ParticleSystem CreateSystem()
        {
            var newSystem = new ParticleSystem();
            _particleSystems.Add(newSystem);
            return newSystem;
        }

        public void Add(ParticleSystem particleSystem)
        {
            // Add ignores a system already in the list; CreateSystem skips this check because its
            // system is always newly made.
            if (_particleSystems.Contains(particleSystem)) return;
            _particleSystems.Add(particleSystem);
        }

        public void Clear()
        {
            _particleSystems.Clear();
        }

        public void Remove(ParticleSystem particleSystem)
        {
            _particleSystems.Remove(particleSystem);
        }

        public void Render(Matrix transform)
        {
            // The count is read once before the loop, so a system added during a pass is first
            // visited on the next pass.
            for (int n = _particleSystems.Count, i = 0; i < n; i++)
            {
                _particleSystems[i].Render(transform);
            }
        }

        public void Update(GameTime gameTime)
        {
            for (int n = _particleSystems.Count, i = 0; i < n; i++)
            {
                _particleSystems[i].Update(gameTime);
            }
        }
    }
}
