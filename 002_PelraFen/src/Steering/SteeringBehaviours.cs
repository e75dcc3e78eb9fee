/*
 * Static entry points the behaviours call. Most hand straight on to the vehicle's SteerLibrary
 * methods; obstacle avoidance takes the first obstacle that asks for a turn, and wandering walks
 * the caller's side and forward values at random within [-1, 1].
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using PelraFen.Utility;

namespace PelraFen.Steering
{
    public static class SteeringBehaviours
    {
        public static Vector2 SteerToAvoidObstacles(SimpleVehicle vehicle, float minTimeToCollision, List<IObstacle> obstacles)
        {
            for (int i = 0; i < obstacles.Count; i++)
            {
                Vector2 avoidance = obstacles[i].SteerToAvoid(vehicle, minTimeToCollision);
                if (avoidance != Vector2.Zero)
                    return avoidance;
            }
            return Vector2.Zero;
        }

        public static Vector2 SteerForSeparation(SimpleVehicle vehicle, float maxDistance, float cosMaxAngle, List<IVehicle> flock)
        {
            return vehicle.SteerForSeparation(maxDistance, cosMaxAngle, flock);
        }

        public static Vector2 SteerForAlignment(SimpleVehicle vehicle, float maxDistance, float cosMaxAngle, List<IVehicle> flock)
        {
            return vehicle.SteerForAlignment(maxDistance, cosMaxAngle, flock);
        }

        public static Vector2 SteerForCohesion(SimpleVehicle vehicle, float maxDistance, float cosMaxAngle, List<IVehicle> flock)
        {
            return vehicle.SteerForCohesion(maxDistance, cosMaxAngle, flock);
        }

        public static Vector2 SteerForSeek(SimpleVehicle vehicle, Vector2 target)
        {
            return vehicle.SteerForSeek(target);
        }

        public static Vector2 xxxSteerForSeek(SimpleVehicle vehicle, Vector2 target)
        {
            return vehicle.xxxSteerForSeek(target);
        }

        public static Vector2 SteerForWander(SimpleVehicle vehicle, ref float wanderSide, ref float wanderForward)
        {
            // The walk rate scales with the frame time, the same time the steering pass uses.
            float speed = 12f * (float)GlobalState.Time.ElapsedGameTime.TotalSeconds;

            wanderSide = Utilities.ScalarRandomWalk(wanderSide, speed, -1f, 1f);
            wanderForward = Utilities.ScalarRandomWalk(wanderForward, speed, -1f, 1f);

            return vehicle.Side * wanderSide + vehicle.Forward * wanderForward;
        }
    }
}
