/*
 * A collidable whose only set-up is to deal 100 contact damage on impact; HandleCollision is
 * empty, so hits it receives change nothing on it.
 */
using PelraFen.Collision;
using PelraFen.Utility;

namespace Nucleus.Entities
{
    public class EnemyBeamCollidable : ICollidable
    {
        /// <summary>
        /// CollisionsActive keeps the bool default of false until a caller sets it.
        /// </summary>
        public EnemyBeamCollidable()
        {
            CausesDamageOnImpact = true;
            ContactDamage = 100;
        }

        public void HandleCollision(CollisionInfo collisionInfo)
        {
        }

        public bool CollisionsActive { get; set; }
        public BoundingCircle CollisionCircle { get; set; }
        public ProxyNode ProxyNode { get; set; }
        public CollisionFilter CollisionFilter { get; set; }
        public bool CausesDamageOnImpact { get; set; }
        public int ContactDamage { get; set; }
    }
}
