/*
 * Combines separation, alignment and cohesion into one steering force for a ProximityVehicle. Each
 * call runs one neighbour query through the vehicle's own proximity token, using the widest of the
 * three radii. It hands that single list to the three SteeringBehaviours helpers, each with its
 * own radius and angle constant, and sums their results scaled by fixed weights. The neighbour
 * list is kept in a field and reused across calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelraFen.Renderer;
using Microsoft.Xna.Framework;
using NLog;

namespace PelraFen.Steering.Behaviours
{
    /// <summary>
    /// The combination of separation, cohesion, and alignment to form a flocking behaviour
    /// </summary>
    public class FlockingBehaviour : SteeringBehaviourBase<FlockingBehaviour>
    {
        private const float SeparationRadius = 50.0f;
        private const float SeparationAngle = -0.707f;
        private const float SeparationWeight = 120f;

        private const float AlignmentRadius = 170.5f;
        private const float AlignmentAngle = 0.7f;
        private const float AlignmentWeight = 8.0f;

        private const float CohesionRadius = 90f;
        private const float CohesionAngle = -0.15f;
        private const float CohesionWeight = 8.0f;

        private readonly IProximityDatabase<IVehicle> _pd;
        private List<IVehicle> _neighbours = new List<IVehicle>();

        /// <summary>
        /// The default constructor
        /// </summary>
        public FlockingBehaviour()
        {
        }

        /// <summary>
        /// The proximity token for the vehicle this steering behaviour is being applied to
        /// </summary>
        public ITokenForProximityDatabase<IVehicle> ProximityToken { get; set; }

        /// <summary>
        /// The implementation of CalculateSteeringForce. Throws an ArgumentException if the given vehicle is not a ProximityVehicle.
        /// </summary>
        /// <param name="vehicle">The vehicle to determine the steering force for (must be a proximity vehicle)</param>
        /// <returns>A steering force</returns>
        public override Vector2 CalculateSteeringForce(SimpleVehicle vehicle)
        {
            // Only a ProximityVehicle has the proximity token needed for the neighbour query, so
            // any other vehicle type throws.
            if (!(vehicle is ProximityVehicle))
            {
                throw new ArgumentException("The flocking behaviour requires the vehicle to be of type ProximityVehicle.");
            }

            var proximityVehicle = (ProximityVehicle)vehicle;

            // The query must cover all three radii: max(50, 170.5, 90) is 170.5, and each helper
            // then receives the same list along with its own radius, which is smaller or equal.
            var radius = Math.Max(SeparationRadius, Math.Max(AlignmentRadius, CohesionRadius));
            // FindNeighbors appends to the list, so clearing it first keeps neighbours from
            // earlier calls out of this result.
            _neighbours.Clear();
            proximityVehicle.ProximityToken.FindNeighbors(vehicle.Position, radius, ref _neighbours);


            var separation = SteeringBehaviours.SteerForSeparation(vehicle, SeparationRadius, SeparationAngle, _neighbours);
            var alignment = SteeringBehaviours.SteerForAlignment(vehicle, AlignmentRadius, AlignmentAngle, _neighbours);
            var cohesion = SteeringBehaviours.SteerForCohesion(vehicle, CohesionRadius, CohesionAngle, _neighbours);

            // Separation is weighted 120 against 8 for the other two, so a unit separation force
            // counts fifteen times as much as a unit alignment or cohesion force.
            var weightedSeparation = separation * SeparationWeight;
            var weightedAlignment = alignment * AlignmentWeight;
            var weightedCohesion = cohesion * CohesionWeight;

            //sum the weighted steering forces together
            return weightedSeparation + weightedAlignment + weightedCohesion;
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
