/*
 * Coordinate frame held as Side and Forward axes plus a Position, with conversions of directions
 * and positions between local and global space, and calls that rebuild the basis from a new
 * forward vector or derive the side axis from forward.
 */
using Microsoft.Xna.Framework;

namespace PelraFen.Steering
{
    /// <summary>
    /// Local space (2D)
    /// </summary>
    public interface ILocalSpace
    {
        Vector2 Side { get; set; }
        Vector2 Forward { get; set; }
        Vector2 Position { get; set; }

        void ResetLocalSpace();

        Vector2 LocalizeDirection(Vector2 globalDirection);

        Vector2 LocalizePosition(Vector2 globalPosition);

        Vector2 GlobalizeDirection(Vector2 localDirection);

        Vector2 GlobalizePosition(Vector2 localPosition);

        void SetUnitSideFromForward();

        void RegenerateOrthonormalBasisUF(Vector2 newUnitForward);

        void RegenerateOrthonormalBasis(Vector2 newForward);

        Vector2 LocalRotateForwardToSide(Vector2 value);

        Vector2 GlobalRotateForwardToSide(Vector2 value);
    }
}
