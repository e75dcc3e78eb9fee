/*
 * Emits particles from a ring between InnerRadius and Radius around Position. It picks a random
 * angle and distance for the spawn point and, optionally, aims particles straight outward from the
 * centre.
 */
using System;
using PelraFen.Utility;
using Microsoft.Xna.Framework;

namespace PelraFen.Particles
{
    public class DonutEmitterShape : IParticleEmitterShape
    {
        public Vector2 Position { get; set; }
        public float InnerRadius { get; set; }
        public float Radius { get; set; }
        public bool AlignDirection { get; set; }

        public Vector2 GetDirection(FastRandom random, Vector2 position)
        {
            // Without alignment the direction is a random unit vector, independent of where the
            // particle spawned.
            if (AlignDirection == false)
                return Vector2Utility.GetRandomUnitCircle();

            Vector2 normaled = position - Position;
            normaled.Normalize();
            return normaled;
        }

        public Vector2 GetPosition(FastRandom random)
        {
            double normalizedSample = random.NextDouble();
            double angle = normalizedSample * MathHelper.TwoPi;
            // The square root pushes samples toward the outer edge. For example, with InnerRadius
            // 2, Radius 6 and a draw of 0.25, sqrt gives 0.5 and the distance is 2 + 0.5 * 4 = 4.
            double distance = InnerRadius + (Math.Sqrt(random.NextDouble()) * (Radius - InnerRadius));
            return new Vector2((float) (Math.Cos(angle) * distance + Position.X),
                (float) (Math.Sin(angle) * distance + Position.Y));
        }
    }
}
