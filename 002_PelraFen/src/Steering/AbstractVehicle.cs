/*
 * Base for steering agents: it inherits the local frame from LocalSpace and leaves motion, mass
 * and limits to subclasses. The base constructor resets the frame to face +X at the origin before
 * Behaviours is created.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace PelraFen.Steering
{
    public abstract class AbstractVehicle : LocalSpace, IVehicle
    {
        public List<ISteeringBehaviour> Behaviours { get; private set; }

        public abstract Vector2 Velocity { get; }
        public abstract Vector2 Acceleration { get; }

        public abstract float Mass { get; set; }
        public abstract float Radius { get; set; }
        public abstract float Speed { get; set; }
        public abstract float MaxForce { get; set; }
        public abstract float MaxSpeed { get; set; }

        public abstract Vector2 PredictFuturePosition(float predictionTime);

        public abstract void Update(float elapsedTime);

        public AbstractVehicle()
        {
            // The private setter means the list object is fixed, and behaviours are added to or
            // removed from it.
            Behaviours = new List<ISteeringBehaviour>();
        }
    }
}
