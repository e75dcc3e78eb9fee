/*
 * Emitter shape that fires from one fixed point in random directions inside a cone around
 * Direction, with ConeWidth in radians.
 */
using PelraFen.Utility;
using Microsoft.Xna.Framework;

namespace PelraFen.Particles
{
    public class ConeEmitterShape : IParticleEmitterShape
    {
        public ConeEmitterShape()
        {
            // The default width of 0.001 radians makes particles leave almost exactly along +Y.
            ConeWidth = 0.001f;
            Direction = Vector2.UnitY;
        }

        #region IParticleEmitterShape Members

        public Vector2 Direction { get; set; }
        public float ConeWidth { get; set; }
        public Vector2 Position { get; set; }
        
        public Vector2 GetDirection(FastRandom random, Vector2 position)
        {
            var d = Direction;
            d.Normalize();

            var rotation = Matrix.CreateRotationZ(ConeWidth/2f);
            Vector2 min;
            Vector2.Transform(ref d, ref rotation, out min);

            rotation = Matrix.CreateRotationZ(-(ConeWidth/2f));
            Vector2 max;
            Vector2.Transform(ref d, ref rotation, out max);

            Vector2 result;
            // The result is a straight blend between the two edge vectors, not a rotation, so
            // directions inside the cone fall a little short of unit length; e.g. with width π/2
            // the midpoint has length about 0.71.
            Vector2.Lerp(ref min, ref max, (float) random.NextDouble(), out result);

            return result;
        }

        public Vector2 GetPosition(FastRandom random)
        {
            return Position;
        }

        #endregion
    }
}
