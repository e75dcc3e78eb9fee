/*
 * Keeps a 2D frame of side axis, forward axis and position, and converts points and directions
 * between world space and this frame. Local X is measured along Side and local Y along Forward.
 * Side is the forward vector turned by (-y, x). The conversions invert each other only while the
 * two axes stay unit length and perpendicular, which the three-vector constructor does not check.
 */
using Microsoft.Xna.Framework;

namespace PelraFen.Steering
{
    public class LocalSpace : ILocalSpace
    {
        private Vector2 _side, _forward, _position;

        public Vector2 Side
        {
            get { return _side; }
            set { _side = value; }
        }

        public Vector2 Forward
        {
            get { return _forward; }
            set { _forward = value; }
        }

        public Vector2 Position
        {
            get { return _position; }
            set { _position = value; }
        }

        public Vector2 SetForward(float x, float y)
        {
            _forward.X = x;
            _forward.Y = y;
            return _forward;
        }

        public Vector2 SetPosition(float x, float y)
        {
            _position.X = x;
            _position.Y = y;
            return _position;
        }

        public LocalSpace()
        {
            ResetLocalSpace();
        }

        public LocalSpace(Vector2 side, Vector2 forward, Vector2 position)
        {
            _side = side;
            _forward = forward;
            _position = position;
        }

        public void ResetLocalSpace()
        {
            // The default frame faces +X, which makes Side (0,1) and puts the origin at zero.
            _forward = Vector2.UnitX;
            _side = LocalRotateForwardToSide( Forward );
            _position = Vector2.Zero;
        }

        public Vector2 LocalizeDirection(Vector2 globalDirection)
        {
            // Dot products project onto each axis. For example, with forward (1,0) and side (0,1),
            // the global direction (2,3) becomes local (3,2).
            return new Vector2(Vector2.Dot(globalDirection, _side), Vector2.Dot(globalDirection, _forward));
        }

        public Vector2 LocalizePosition(Vector2 globalPosition)
        {
            Vector2 direction = globalPosition - _position;
            return LocalizeDirection(direction);
        }

        public Vector2 GlobalizePosition(Vector2 localPosition)
        {
            // Rebuilds the world vector from the axes. In the same frame, local (3,2) gives side*3
            // + forward*2 = (2,3), plus Position.
            return _position + GlobalizeDirection(localPosition);
        }

        public Vector2 GlobalizeDirection(Vector2 localDirection)
        {
            return (_side * localDirection.X) + (_forward * localDirection.Y);
        }

        public void SetUnitSideFromForward()
        {
            // Uses the same (-y, x) turn as LocalRotateForwardToSide but normalizes the result, so
            // Side stays unit length.
            _side = new Vector2(_forward.Y * -1f, _forward.X);
            _side.Normalize();
        }

        /// <summary>
        /// Expects an already unit-length forward; RegenerateOrthonormalBasis normalizes first and
        /// then calls this.
        /// </summary>
        public void RegenerateOrthonormalBasisUF(Vector2 newUnitForward)
        {
            Forward = newUnitForward;
            SetUnitSideFromForward();
        }

        public void RegenerateOrthonormalBasis(Vector2 newForward)
        {
            newForward.Normalize();
            RegenerateOrthonormalBasisUF(newForward);
        }

        public Vector2 LocalRotateForwardToSide(Vector2 value)
        {
            return new Vector2(-value.Y, value.X);
        }

        /// <summary>
        /// Moves into local space, turns there, and converts back, so the turn is applied relative
        /// to the current frame.
        /// </summary>
        public Vector2 GlobalRotateForwardToSide(Vector2 value)
        {
            var localDirection = LocalizeDirection(value);
            var localSide = LocalRotateForwardToSide(localDirection);
            return GlobalizeDirection(localSide);
        }
    }
}
