/*
 * Steering behaviour that makes a vehicle wander. The two wander values are passed by ref to
 * SteeringBehaviours.SteerForWander, so any change it makes carries over to the next call. The
 * properties let callers read or seed those values.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PelraFen.Steering.Behaviours
{
    public class WanderingBehaviour : SteeringBehaviourBase<WanderingBehaviour>
    {
        private float _wanderSide;
        private float _wanderForward;

        public float WanderSide
        {
            get
            {
                return _wanderSide;
            }
            set
            {
                _wanderSide = value;
            }
        }

        public float WanderForward
        {
            get
            {
                return _wanderForward;
            }
            set
            {
                _wanderForward = value;
            }
        }
     
        /// <summary>
        /// A disabled behaviour contributes no force; otherwise the wander steering is scaled by a
        /// fixed 200.
        /// </summary>
        public override Vector2 CalculateSteeringForce(SimpleVehicle vehicle)
        {
            if (!IsEnabled)
                return Vector2.Zero;

            return SteeringBehaviours.SteerForWander(vehicle, ref _wanderSide, ref _wanderForward) * 200.0f;
        }
        
        public override void DebugDraw(Renderer.DebugRenderer renderer)
        {

        }
    
    }
}
