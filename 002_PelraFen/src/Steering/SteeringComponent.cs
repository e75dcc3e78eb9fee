/*
 * Links a steering vehicle to a game entity in two phases. Update advances Vehicle and caches its
 * heading as a force and a rotation, and Synchronize later pushes those cached values to Entity.
 * Update must therefore run before Synchronize, and Vehicle and Entity must both be set.
 */
using PelraFen.Entities;
using PelraFen.Physics;
using Microsoft.Xna.Framework;

namespace PelraFen.Steering
{
    /// <summary>
    /// User handle to the steering system. 
    /// Handles removal and submission of the steering component and gives access to parameters.
    /// </summary>
    public class SteeringComponent
    {
        private Force _force;
        private float _rotation;

        internal SteeringComponent()
        {
        }

        public IVehicle Vehicle { get; set; }
        public IEntity Entity { get; set; }
        internal bool Remove { get; set; }

        public bool ReleaseComponent { get; set; }

        internal void Update(float elapsedSimulationTime)
        {
            Vehicle.Update(elapsedSimulationTime);
            _force.Direction = Vehicle.Forward;
            _force.Velocity = Vehicle.Speed;
            // Atan2 gives the heading angle in radians; for example, Forward (0, 1) gives π/2.
            _rotation = (float)System.Math.Atan2(Vehicle.Forward.Y, Vehicle.Forward.X);
        }

        internal void Synchronize()
        {
            // A force equal to Force.Zero is not passed on, but the rotation is always written.
            if (_force != Force.Zero)
                Entity.ApplyForce(_force);
            Entity.Rotation = _rotation;
        }
    }
}
