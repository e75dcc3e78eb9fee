/*
 * Contract for anything taking part in collision: an on/off flag, a bounding circle, a link to its
 * ProxyNode, a filter, contact damage settings and a HandleCollision callback.
 */
namespace PelraFen.Collision
{
    public interface ICollidable
    {
        bool CollisionsActive { get; set; }
        BoundingCircle CollisionCircle { get; set; }
        ProxyNode ProxyNode { get; set; }

        CollisionFilter CollisionFilter { get; set; }
        bool CausesDamageOnImpact { get; set; }
        int ContactDamage { get; set; }

        void HandleCollision(CollisionInfo collisionInfo);
    }
}
