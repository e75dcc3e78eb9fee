using Microsoft.Xna.Framework;

namespace Nucleus
{
    /// <summary>
    ///     A general shape that has a position and size
    /// </summary>
    public interface IShape
    {
        /// <summary>
        ///     The position of this shape in the game
        /// </summary>
        Vector2 Position { get; set; }

        /// <summary>
        ///     The radius of this shape - this is mostly used by collisions
        /// </summary>
        float Radius { get; set; }

        /// <summary>
        ///     Checks for an intersection with another shape
        /// </summary>
        /// <param name="shape">the other shape to check for collisions with</param>
        /// <returns>A collision response or Nullable if there is no collision</returns>
        float? Intersects(IShape shape);
    }
}
