/*
 * Steers a vehicle toward an entity by seeking that entity's position each time the force is
 * calculated; it draws no debug output.
 */
using Microsoft.Xna.Framework;
using PelraFen.Debug;
using PelraFen.Entities;
using PelraFen.Physics;
using PelraFen.Renderer;
using PelraFen.Steering.Behaviours;
using PelraFen.Utility;

namespace PelraFen.Steering.Behaviours
{
    public class FollowTargetBehaviour : SteeringBehaviourBase<FollowTargetBehaviour>
    {
        public IEntity Target { get; set; }

        public override Vector2 CalculateSteeringForce(SimpleVehicle vehicle)
        {
            // Target must be set before this runs; its position is read again on every call, so
            // the seek follows a target that moves.
            return SteeringBehaviours.SteerForSeek(vehicle, Target.Position);
        }

        public override void DebugDraw(DebugRenderer renderer)
        {
        }
    }
}
