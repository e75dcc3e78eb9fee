/*
 * Provides one lazily created ParticleFX through Instance and hands out particle systems through
 * LoadEffect.
 */
using PelraFen.Resources;

namespace PelraFen.Particles
{
    /// <summary>
    /// Represents a proxy for the particle effect manager.
    /// </summary>
    public class ParticleFX
    {
        /// <summary>
        /// The instance of this object, in a singleton pattern
        /// </summary>
        private static ParticleFX _instance;

        private ParticleFX()
        {
        }

        /// <summary>
        /// Singleton pattern
        /// </summary>
        public static ParticleFX Instance
        {
            get
            {
                // The object is created on the first read of Instance, and later reads return that
                // same object.
                if (_instance == null)
                {
                    _instance = new ParticleFX();
                }
                return _instance;
            }
        }

        public ParticleSystem LoadEffect(string effect)
        {
            // Every call returns a new ParticleSystem instance.
            return new ParticleSystem();
        }
    }
}
