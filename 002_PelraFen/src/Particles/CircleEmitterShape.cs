/*
 * Spawns particles on the rim of a circle: GetPosition turns one random number into an angle and
 * places the point Radius away from Position. GetDirection returns a random unit vector or, when
 * AlignDirection is set, the unit vector pointing outward from Position through the given point.
 */
using System;
using PelraFen.Utility;
using Microsoft.Xna.Framework;

namespace PelraFen.Particles {
    public class CircleEmitterShape : IParticleEmitterShape {
        public Vector2 Position {
            get;
            set;
        }
        public float Radius {
            get;
            set;
        }
        public bool AlignDirection {
            get;
            set;
        }

        #region IParticleEmitterShape Members
        public Vector2 GetDirection(FastRandom random, Vector2 position) {
            if (!AlignDirection) return Vector2Utility.GetRandomUnitCircle();
            // normalize
            Vector2 value = position - Position;
            value.Normalize();
            return value;
        }

        public Vector2 GetPosition(FastRandom random) {
            double value = random.NextDouble();
            double angle = value * MathHelper.TwoPi;
            // Only the rim is sampled, never the interior; a random value of 0.25 gives angle π/2
            // and the point (Position.X, Position.Y + Radius).
            float cx = (float) (Math.Cos(angle)*Radius + Position.X);
            float cy = (float) (Math.Sin(angle)*Radius + Position.Y);
            return new Vector2(cx, cy);
        }
        #endregion
    }
}
