/*
 * A collision participant that deals 100 contact damage on impact and ignores any collision it
 * receives. Its circle, proxy node, filter and active flag are plain properties for the caller to
 * set.
 */
using PelraFen.Collision;

namespace Nucleus.Entities
{
    public class NucleusBeamCollidable : ICollidable
    {
        public NucleusBeamCollidable()
        {
            this.CausesDamageOnImpact = true;
            this.ContactDamage = 100;
        }

        public bool CollisionsActive { get; set; }

        public void HandleCollision(CollisionInfo collisionInfo)
        {
            //Do Nothing.
        }

        public BoundingCircle CollisionCircle { get; set; }

        public ProxyNode ProxyNode { get; set; }

        public CollisionFilter CollisionFilter { get; set; }


        public bool CausesDamageOnImpact { get; set; }
        public int ContactDamage { get; set; }
    }
}
