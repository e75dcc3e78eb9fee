/*
 * Circle shape for hit tests that keeps a 2D position and radius and mirrors the position into an
 * XNA BoundingSphere at z = 0, so ray tests can use the library's sphere-ray intersection.
 */
using Microsoft.Xna.Framework;

namespace Nucleus
{
    public partial class Circle : IShape
    {
        private BoundingSphere _sphere;
        private Vector2 _position;

        public Circle(float radius, Vector2 position)
        {
            Radius = radius;
            _position = position;

            _sphere = new BoundingSphere(new Vector3(position.X, position.Y, 0f), Radius);
        }

        public Vector2 Position
        {
            get { return _position; }
            set
            {
                _position = value;
                _sphere.Center = new Vector3(_position.X, _position.Y, 0f);
            }
        }

        public float Radius { get; set; }

        public float? Intersects(Ray ray)
        {
            return _sphere.Intersects(ray);
        }

        public float? Intersects(IShape shape)
        {
            // This is the overlap depth. For radii 3 and 2 with centres 4 apart, 3 + 2 - 4 = 1;
            // circles that touch or are apart return null.
            var penetration = Radius + shape.Radius - Vector2.Distance(Position, shape.Position);
            return penetration > 0 ? penetration : (float?)null;
        }
    }
}
