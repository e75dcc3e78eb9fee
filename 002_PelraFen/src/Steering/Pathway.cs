/*
 * Defines what a path must provide for steering agents: mapping a point to its nearest path point
 * with a tangent and an outside measure, and converting between points and distance along the
 * path. Subclasses implement the three abstract mappings. Both concrete helpers call
 * MapPointToPath and read only its outside value, so their results depend entirely on how a
 * subclass computes it.
 */
namespace PelraFen.Steering {
    public abstract class Pathway {
        /// <summary>
        /// Given an arbitrary point ("user"), returns the nearest point on the path.
        /// Set <paramref name="tangent"/> to the direction of the path at that point.
        /// </summary>
        /// <param name="point">Input point.</param>
        /// <param name="outside">Output scalar of how much the input point lies outside the path shape.</param>
        /// <param name="tangent">Output unit tangent vector of path direction.</param>
        /// <returns>Point on path reurned by this call.</returns>
        public abstract Microsoft.Xna.Framework.Vector2 MapPointToPath(Microsoft.Xna.Framework.Vector2 point, out Microsoft.Xna.Framework.Vector2 tangent, out float outside);

        /// <summary>
        /// Given a distance along the path, convert it to a point on the path.
        /// </summary>
        /// <param name="pathDistance">Input distance along the path.</param>
        /// <returns></returns>
        public abstract Microsoft.Xna.Framework.Vector2 MapPathDistanceToPoint(float pathDistance);

        /// <summary>
        /// Given a point in or beyond one end of a path, convert it to the distance along the path.
        /// </summary>
        /// <param name="point">Input distance along the path.</param>
        /// <returns></returns>
        public abstract float MapPointToPathDistance(Microsoft.Xna.Framework.Vector2 point);

        /// <summary>
        /// Returns true if the point is inside the pathway.
        /// </summary>
        /// <param name="point">Input point.</param>
        /// <returns></returns>
        public bool IsInsidePath(Microsoft.Xna.Framework.Vector2 point) {
            float outside;
            Microsoft.Xna.Framework.Vector2 tangent;

            // Only the outside value is used here. The tangent output is discarded, but it must
            // still be received because the parameter is declared out.
            MapPointToPath(point, out tangent, out outside);

            // The test is strictly negative, so a point exactly on the boundary, where outside is
            // 0, is reported as not inside.
            return outside < 0;
        }

        /// <summary>
        /// Returns positive value if point is outside path, negative if inside, zero if on boundary.
        /// </summary>
        /// <remarks>
        /// Value is scaled where inside the path is -1 to 0 and at nearest max allowed distance outside 
        /// the path it's 1.
        /// </remarks>
        /// <param name="point">Input point.</param>
        /// <returns></returns>
        public float HowFarOutsidePath(Microsoft.Xna.Framework.Vector2 point) {
            float outside;
            Microsoft.Xna.Framework.Vector2 tangent;

            // This returns the subclass's outside value unchanged, so any scaling described above
            // comes from the MapPointToPath implementation, not from this method.
            MapPointToPath(point, out tangent, out outside);

            return outside;
        }
    }
}
