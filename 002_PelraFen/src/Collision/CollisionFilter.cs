/*
 * Holds a collision group plus 16-bit category and mask values, carried by each ICollidable.
 */
namespace PelraFen.Collision
{
    public struct CollisionFilter
    {
        public int CollisionGroup;
        public ushort Category;
        public ushort Mask;
    };
}
