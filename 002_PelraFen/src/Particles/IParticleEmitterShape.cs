/*
 * Yields random particle positions, and a direction for a given position, from a caller-supplied
 * FastRandom.
 */
using Microsoft.Xna.Framework;
using PelraFen.Utility;

namespace PelraFen.Particles
{
    public interface IParticleEmitterShape
	{
		Vector2 GetDirection(FastRandom random, Vector2 position);
		Vector2 GetPosition(FastRandom random);

        Vector2 Position { get; set; }
	}
}
