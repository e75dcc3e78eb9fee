/*
 * Emits particles from random points spread evenly over a disc of Radius around Position, each
 * given a random unit direction.
 */
using Microsoft.Xna.Framework;
using PelraFen.Utility;

namespace PelraFen.Particles
{
    public class CircleAreaEmitterShape : IParticleEmitterShape
    {
        public Vector2 Position { get; set; }
        public float Radius { get; set; }

        public Vector2 GetDirection(FastRandom random, Vector2 position)
        {
            return Vector2Utility.GetRandomUnitCircle();
        }

        public Vector2 GetPosition(FastRandom random)
        {
            double normalizedSample = random.NextDouble();
            double angle = normalizedSample*MathHelper.TwoPi;
            // Taking the square root of the uniform value spreads points evenly over the area
            // rather than bunching them at the centre; half the points fall within about 0.71 of
            // Radius.
            double r = System.Math.Sqrt(random.NextDouble()) * Radius;
            return new Vector2((float)(System.Math.Cos(angle) * r + Position.X), (float)(System.Math.Sin(angle) * r + Position.Y));
        }
    }
}
