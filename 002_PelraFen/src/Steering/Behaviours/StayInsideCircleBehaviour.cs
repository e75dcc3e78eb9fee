/*
 * Pushes a vehicle back toward the centre of a circle once it is outside, and returns no force
 * while it is inside or the behaviour is disabled. It keeps the last seek force, the part of that
 * force perpendicular to the vehicle's heading, and the vehicle's position, so DebugDraw can show
 * them.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using PelraFen.Debug;
using PelraFen.Physics;
using PelraFen.Renderer;
using PelraFen.Steering.Behaviours;
using PelraFen.Utility;

namespace PelraFen.Steering.Behaviours
{
    public class StayInsideCircleBehaviour : SteeringBehaviourBase<StayInsideCircleBehaviour>
    {
        public StayInsideCircleBehaviour()
        {
        }

        public Vector2 CircleCenter { get; set; }
        public float Radius { get; set; }

        public override Vector2 CalculateSteeringForce(SimpleVehicle vehicle)
        {
            if (!IsEnabled)
            {
                return Vector2.Zero;
            }

            // The comparison is strict, so a vehicle exactly on the rim counts as outside and is
            // steered.
            if ((vehicle.Position - CircleCenter).Length() < Radius)
            {
                return Vector2.Zero;
            }

            // These saved values only change while the vehicle is outside, so DebugDraw keeps
            // showing the last ones while it is inside.
            _seek = SteeringBehaviours.xxxSteerForSeek(vehicle, CircleCenter); 
            _lateral = Vector2Helpers.PerpendicularComponent(_seek, vehicle.Forward);
            _vehiclePosition = vehicle.Position;

            // A NaN in either component gives zero force, while the NaN stays in _seek for
            // drawing.
            if (!float.IsNaN(_seek.X) && !float.IsNaN(_seek.Y))
            {
                return _seek;
            }

            // Resolve NaNs into zeros
            return Vector2.Zero;
        }

        public override void DebugDraw(DebugRenderer renderer)
        {
            // Draws the circle with 32 sides, then the seek and lateral vectors starting from the
            // saved position.
            renderer.AddCircle(CircleCenter.X, CircleCenter.Y, Radius, 32, Color.Green);
            renderer.AddVectors(new List<Vector2> { _vehiclePosition, (_vehiclePosition + _seek) }, Color.White);
            renderer.AddVectors(new List<Vector2> { _vehiclePosition, (_vehiclePosition + _lateral) }, Color.Red);
        }

        Vector2 _seek;
        Vector2 _lateral;
        Vector2 _vehiclePosition;
    }
}
