using Microsoft.Xna.Framework;

namespace PelraFen.Utility
{
    /// <summary>
    /// Vector helpers used by the steering code
    /// </summary>
    public static class Vector2Helpers
    {
        /// <summary>
        /// Shortens the vector to maxLength if it is longer, keeping its direction
        /// </summary>
        public static Vector2 TruncateLength(Vector2 v, float maxLength)
        {
            float length = v.Length();
            if (length > maxLength)
            {
                return v * (maxLength / length);
            }
            return v;
        }

        /// <summary>
        /// The part of the vector perpendicular to the given unit basis vector
        /// </summary>
        public static Vector2 PerpendicularComponent(Vector2 v, Vector2 unitBasis)
        {
            return v - unitBasis * Vector2.Dot(v, unitBasis);
        }
    }
}
