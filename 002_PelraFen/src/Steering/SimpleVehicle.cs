/*
 * The concrete steering vehicle. Update sums the forces of its behaviours, clips the sum to
 * MaxForce, turns it into an acceleration through Mass, and moves the vehicle with the new
 * velocity clipped to MaxSpeed, turning its frame to face along that velocity.
 */
using Microsoft.Xna.Framework;
using PelraFen.Utility;

namespace PelraFen.Steering
{
    public class SimpleVehicle : SteerLibrary
    {
        private Vector2 _acceleration;

        public static SimpleVehicle New(params ISteeringBehaviour[] behaviours)
        {
            var vehicle = new SimpleVehicle();
            vehicle.SetBehaviours(behaviours);
            return vehicle;
        }

        /// <summary>
        /// Replaces the behaviours with the given ones
        /// </summary>
        public void SetBehaviours(params ISteeringBehaviour[] behaviours)
        {
            Behaviours.Clear();
            Behaviours.AddRange(behaviours);
        }

        /// <summary>
        /// Appends the given behaviours, skipping those already present
        /// </summary>
        public void AddBehaviour(params ISteeringBehaviour[] behaviours)
        {
            foreach (var behaviour in behaviours)
            {
                if (!Behaviours.Contains(behaviour))
                    Behaviours.Add(behaviour);
            }
        }

        public override Vector2 Velocity
        {
            get { return Forward * Speed; }
        }

        public override Vector2 Acceleration
        {
            get { return _acceleration; }
        }

        public override float Mass { get; set; }
        public override float Radius { get; set; }
        public override float Speed { get; set; }
        public override float MaxForce { get; set; }
        public override float MaxSpeed { get; set; }

        public override void Reset()
        {
            base.Reset();

            Mass = 1f;
            Speed = 0f;
            Radius = 0.5f;
            MaxForce = 0.1f;
            MaxSpeed = 1f;
            _acceleration = Vector2.Zero;
        }

        public override Vector2 PredictFuturePosition(float predictionTime)
        {
            return Position + Velocity * predictionTime;
        }

        public override void Update(float elapsedTime)
        {
            Vector2 force = Vector2.Zero;
            for (int i = 0; i < Behaviours.Count; i++)
            {
                force += Behaviours[i].CalculateSteeringForce(this);
            }

            Vector2 clippedForce = Vector2Helpers.TruncateLength(force, MaxForce);
            _acceleration = clippedForce / Mass;

            Vector2 newVelocity = Vector2Helpers.TruncateLength(Velocity + _acceleration * elapsedTime, MaxSpeed);
            Speed = newVelocity.Length();

            Position += newVelocity * elapsedTime;

            // A stopped vehicle keeps its heading.
            if (Speed > 0)
                RegenerateOrthonormalBasisUF(newVelocity / Speed);
        }
    }
}
