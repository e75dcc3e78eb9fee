/*
 * Steers a vehicle toward a target entity while swerving around one obstacle, except when the
 * vehicle is already behind the target. CalculateSteeringForce adds an obstacle-avoidance force to
 * a seek force. It drops the avoidance part when IsApproachingFromBehind finds the vehicle on the
 * rear side of the target. It also caches the avoidance vector and the vehicle for DebugDraw,
 * which draws no vehicle vector until a force has been calculated.
 */
using System;
using System.Collections.Generic;
using PelraFen;
using PelraFen.Collision;
using PelraFen.Entities;
using PelraFen.Steering;
using PelraFen.Steering.Behaviours;
using Microsoft.Xna.Framework;
using PelraFen.Renderer;
using Vector2 = Microsoft.Xna.Framework.Vector2;

namespace Nucleus.Entities
{
    public class AttackFromBehindSteeringBehaviour : SteeringBehaviourBase<AttackFromBehindSteeringBehaviour>
    {
        private Vector2 _direction;
        private Vector2 _avoidanceVector;
        private IVehicle _vehicle;

        public AttackFromBehindSteeringBehaviour(IEntity target, IObstacle obstacle)
        {
            this.Target = target;
            this.Obstacle = obstacle;
        }

        public AttackFromBehindSteeringBehaviour()
        {
        }

        public IObstacle Obstacle { get; set; }

        public IEntity Target { get; set; }

        public override Vector2 CalculateSteeringForce(SimpleVehicle vehicle)
        {

            // Passed to the avoidance routine as its lookahead factor, and only the single
            // Obstacle is tested.
            float avoidanceLookaheadFactor = 0.5f;
            var avoidanceVector =
                SteeringBehaviours.SteerToAvoidObstacles(vehicle, avoidanceLookaheadFactor,
                                                         new List<IObstacle> { Obstacle });
            _avoidanceVector = avoidanceVector;
            _direction = vehicle.Forward;
            _vehicle = vehicle;
            // A zero avoidance vector means there is nothing to avoid, so the side test runs only
            // when avoidance would change the course. Once the vehicle is behind the target it
            // seeks straight at it.
            if (avoidanceVector != Vector2.Zero)
            {
                if (IsApproachingFromBehind(vehicle))
                {
                    avoidanceVector = Vector2.Zero;
                }
            }

            return avoidanceVector + SteeringBehaviours.SteerForSeek(vehicle, Target.Position);
        }

        private bool IsApproachingFromBehind(SimpleVehicle vehicle)
        {
            var target = Target;
            // This vector is perpendicular to the target's heading; a line through the target
            // along it splits the plane into the target's front and rear halves.
            var approachVector = new Vector2(target.Direction.Y, -target.Direction.X);
            approachVector.Normalize();
            var lineOrigin = target.Position;
            var lineTarget = target.Position + approachVector;

            var vehiclePosition = vehicle.Position;
            // This cross product works out to the dot product of the target's heading with the
            // offset from target to vehicle, so d < 0 means behind. Example: a target at (0,0)
            // facing (1,0) gives approach (0,-1); a vehicle at (-5,2) gives d = 0*2 - (-1)*(-5) =
            // -5, which is behind, while one at (5,0) gives d = 5, in front.
            var d = (lineTarget.X - lineOrigin.X)*(vehiclePosition.Y - lineOrigin.Y) - (lineTarget.Y - lineOrigin.Y)*(vehiclePosition.X - lineOrigin.X);
            if (d < 0)
            {
                return true;
            }
            return false;
        }
         
        public override void DebugDraw(DebugRenderer renderer)
        {
            // Obstacle must be a CircularObstacle here, or the cast throws InvalidCastException.
            renderer.AddCircle(((CircularObstacle)Obstacle).Center.X, ((CircularObstacle)Obstacle).Center.Y, ((CircularObstacle)Obstacle).Radius, 32, Color.Green);
            if (_vehicle != null)
            {
                renderer.AddVectors(new List<Vector2>() { _vehicle.Position, _vehicle.Position + _avoidanceVector }, Color.Green);
            }
        }
    }
}
