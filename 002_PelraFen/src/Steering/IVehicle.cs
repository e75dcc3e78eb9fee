/*
 * Steering vehicle that extends ILocalSpace with a behaviour list, mass, radius, motion state and
 * force and speed limits; Update advances it by elapsed time and PredictFuturePosition projects
 * ahead.
 */
using PelraFen.Utility;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace PelraFen.Steering
{
    public interface IVehicle : ILocalSpace
	{
        List<ISteeringBehaviour> Behaviours { get; }
        float Mass { get; set; }
		float Radius { get; set; }
		Vector2 Velocity { get; }
        Vector2 Acceleration { get; }
		float Speed { get; set; }
		float MaxForce { get; set; }
        float MaxSpeed { get; set; }

        Vector2 PredictFuturePosition(float predictionTime);

        void Update(float elapsedTime);
	}
}
