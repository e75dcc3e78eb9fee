/*
 * A circular obstacle for steering vehicles. SteerToAvoid projects the obstacle center onto the
 * vehicle's forward axis and checks whether the vehicle's swept path would touch the circle within
 * a look-ahead distance; if so it returns a sideways steering vector, otherwise zero.
 */
using Microsoft.Xna.Framework;

namespace PelraFen.Steering {
    public class CircularObstacle : IObstacle {
        public float Radius;
        public Vector2 Center;

        public CircularObstacle() : this(1f, Vector2.Zero) {
        }

        public CircularObstacle(float r, Vector2 c) {
            Radius = r;
            Center = c;
        }

        public SeenFromState SeenFrom {
            get;
            set;
        }

        public Vector2 SteerToAvoid(IVehicle v, float minTimeToCollision) {
            // minimum distance to obstruction
            float minDistanceToCollision = minTimeToCollision*v.Speed;
            // The look-ahead is measured to the center, so Radius is added; e.g. speed 10 and time
            // 2 give 20, plus radius 5 gives 25.
            float minDistanceToCenter = minDistanceToCollision + Radius;
            float totalRadius = Radius + v.Radius;

            // contact distance: sum of radii
            // obstacle center relative to vehicle position
            Vector2 centerOffset = Center - v.Position;

            // distance along Forward to obstacle's center.
            float forwardDistance = Vector2.Dot(centerOffset, v.Forward);
            // Forward is treated as unit length; the dot product is a distance only under that
            // assumption.
            Vector2 forwardComponent = v.Forward*forwardDistance;

            // offForward is the offset from the closest point on the
            // vehicle's path to the obstacle's center.
            Vector2 offForward = centerOffset - forwardComponent;

            bool check1 = offForward.Length() < totalRadius;
            bool check2 = forwardDistance < minDistanceToCenter;
            bool check3 = forwardDistance > 0;

            // check 1 is about lateral distance; should be less than totalRadius
            // check 2 is about forward distance; should be less than minDistanceToCenter
            // check3 is about forward distance from us: should be greater than 0
            if (!(check1 && check2 && check3)) return Vector2.Zero;
            // The negated lateral offset points sideways away from the center; its length equals
            // the lateral distance.
            return offForward*-1;
        }
    }
}
