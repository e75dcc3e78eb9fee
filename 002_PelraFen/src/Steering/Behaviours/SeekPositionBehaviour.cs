/*
 * Steers a vehicle toward a point by passing Target to SteeringBehaviours.SteerForSeek each time
 * the force is computed. Instances come from SeekPositionBehaviour.New() and go back through
 * Release(). The behaviour only reads Target and has nothing to draw when debugging.
 */
using PelraFen.Renderer;
using Microsoft.Xna.Framework;

namespace PelraFen.Steering.Behaviours
{
    /// <summary>
    /// A seek/flee behaviour towards a specific point in space.
    /// </summary>
    public class SeekPositionBehaviour : SteeringBehaviourBase<SeekPositionBehaviour>
    {
        /// <summary>
        /// The target position for the vehicle to go to. Note: set this every frame if it is a dynamic position
        /// </summary>
        public Vector2 Target { get; set; }

        /// <summary>
        /// The implementation of CalculateSteeringForce
        /// </summary>
        /// <param name="vehicle">The vehicle</param>
        /// <returns>A steering force</returns>
        public override Vector2 CalculateSteeringForce(SimpleVehicle vehicle)
        {
            return SteeringBehaviours.SteerForSeek(vehicle, Target);
        }

        /// <summary>
        /// The implementation of DebugDraw
        /// </summary>
        /// <param name="renderer">The debug renderer</param>
        public override void DebugDraw(DebugRenderer renderer)
        {
            
        }
    }
}
