/*
 * Wraps obstacle avoidance as a behaviour. CalculateSteeringForce delegates to
 * SteeringBehaviours.SteerToAvoidObstacles with the held obstacle list and MinTimeToCollision. It
 * keeps the result and the vehicle so DebugDraw can draw the last force as a green line from the
 * vehicle's position.
 */
using PelraFen.Renderer;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace PelraFen.Steering.Behaviours
{
    public class AvoidObstacleBehaviour : SteeringBehaviourBase<AvoidObstacleBehaviour>
    {
        private List<IObstacle> _obstacles;
        private Vector2 _avoidanceVector;
        private SimpleVehicle _vehicle;

        /// <summary>
        /// The list holds at most the one obstacle set here. Reading before any set fails, because
        /// the empty list has no index 0.
        /// </summary>
        public CircularObstacle Obstacle
        {
            get { return (CircularObstacle)_obstacles[0]; }
            set
            {
                _obstacles.Clear();
                _obstacles.Add(value);
            }
        }

        public float MinTimeToCollision { get; set; }

        public AvoidObstacleBehaviour()
        {
            _obstacles = new List<IObstacle>();
        }

        public override Vector2 CalculateSteeringForce(SimpleVehicle vehicle)
        {
            _avoidanceVector = SteeringBehaviours.SteerToAvoidObstacles(vehicle, MinTimeToCollision, _obstacles);
            _vehicle = vehicle;
            return _avoidanceVector;
        }

        public override void DebugDraw(DebugRenderer renderer)
        {
            // Nothing is drawn until CalculateSteeringForce has run at least once.
            if (_vehicle == null)
                return;

            DebugRenderer dr = DebugRenderer.Current;

            List<Vector2> avoidanceLines = new List<Vector2>();
            avoidanceLines.Add(_vehicle.Position);
            avoidanceLines.Add(_vehicle.Position + _avoidanceVector);
            dr.AddVectors(avoidanceLines, Color.Green);
        }
    }

}
