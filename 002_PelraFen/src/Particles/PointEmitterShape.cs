/*
 * Emits every particle from one fixed point, Position, in a random direction of length one. The
 * direction comes from Vector2Utility.GetRandomUnitCircle, which draws on GlobalState.Random, so
 * the random and position arguments do not change it.
 */
using System.Linq;
using PelraFen.Utility;
using Microsoft.Xna.Framework;

namespace PelraFen.Particles
{
    /// <summary>
    /// The shape of the particle emitter, emitting particles in random directions from a point
    /// </summary>
    public class PointEmitterShape : IParticleEmitterShape
    {
        /// <summary>
        /// Gets a random direction
        /// </summary>
        /// <param name="random">The random number generator</param>
        /// <param name="position">The position of the particle effect</param>
        /// <returns>A random direction</returns>
        public Vector2 GetDirection(FastRandom random, Vector2 position)
        {
            return Vector2Utility.GetRandomUnitCircle();
        }

        /// <summary>
        /// Gets the emitter position
        /// </summary>
        /// <param name="random">The random number genereator</param>
        /// <returns>The emitter position</returns>
        public Vector2 GetPosition(FastRandom random)
        {
            // Returns the same point for every particle.
            return Position;
        }

        public Vector2 Position { get; set; }
    }
}
