/*
 * Data passed to ICollidable.HandleCollision: a collidable, a position and a direction.
 */
using Microsoft.Xna.Framework;

namespace PelraFen.Collision
{
    public struct CollisionInfo
    {
        public ICollidable Collidable { get; set; }
        public Vector2 Position { get; set; }
        public Vector2 Direction { get; set; }
    }
}
