/*
 * Obstacle a vehicle steers to avoid, with a SeenFrom setting.
 */
using Microsoft.Xna.Framework;

namespace PelraFen.Steering
{
    public interface IObstacle
    {
        SeenFromState SeenFrom { get; set; }

        Vector2 SteerToAvoid(IVehicle v, float minTimeToCollision);
    }
}
