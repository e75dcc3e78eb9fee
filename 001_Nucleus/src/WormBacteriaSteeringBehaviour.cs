/*
 * Steers a worm bacterium in a weave: each ChangeDirection blends two diagonals (forward plus each
 * perpendicular) and sets the result as the worm's direction. The blend factor swings back and
 * forth around 0.5 in steps of 0.025, reversing once it leaves the 0.4 to 0.6 band. For forward
 * (1,0), the diagonals are (1,-1) and (1,1); a factor of 0.5 gives (1,0) and 0.6 gives (1,0.2).
 */
using Microsoft.Xna.Framework;
using Nucleus.Entities;

namespace Nucleus
{
    public class WormBacteriaSteeringBehaviour : ISteeringBehaviour
    {
        private readonly WormBacteria _worm;
        private const float MaxLerpDistance = 0.1f;
        private const float LerpChange = 0.025f;
        private float _lerpValue = 0.5f;
        private float _lerpDirection = 1f;

        public WormBacteriaSteeringBehaviour(WormBacteria worm)
        {
            _worm = worm;
        }

        public void ChangeDirection()
        {

            var forwardVector = _worm.Direction;
            
            var sideVector1 = new Vector2();
            var sideVector2 = new Vector2();

            // Both branches produce the two opposite perpendiculars of the forward vector, so
            // their sum cancels and a 0.5 blend returns the forward direction.
            if (forwardVector.X == 0)
            {
                sideVector1.X = -forwardVector.Y;
                sideVector1.Y = forwardVector.X;

                sideVector2.X = forwardVector.Y;
                sideVector2.Y = forwardVector.X;
            }
            else
            {
                sideVector1.X = forwardVector.Y;
                sideVector1.Y = -forwardVector.X;

                sideVector2.X = -forwardVector.Y;
                sideVector2.Y = forwardVector.X;
            }
            sideVector1 += forwardVector;

            sideVector2 = forwardVector + sideVector2;

            Vector2 finalVector;
            Vector2.Lerp(ref sideVector1, ref sideVector2, _lerpValue, out finalVector);

            _worm.Direction = finalVector;
            _worm.Direction.Normalize();

            _lerpValue += LerpChange*_lerpDirection;
            if(_lerpValue > 0.6f || _lerpValue < 0.4f)
            {
                _lerpDirection *= -1;
            }
        }
    }
}
