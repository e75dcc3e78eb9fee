/*
 * A pooled player projectile: its UpdateComponent moves it, and its trail is kept at its position.
 * Any collision asks the owning weapon to play the destroyed effect and marks the projectile dead.
 * Release then hands it back to the weapon and ends the trail. Parent, Trail and UpdateComponent
 * must all be set before the first Update or Release.
 */
using PelraFen;
using PelraFen.Collision;
using PelraFen.Entities;
using Nucleus.Weapons;

namespace Nucleus.Entities
{
    public class Projectile : Entity<Projectile>
    {
        public Projectile()
        {
            CollisionCircle = new BoundingCircle { Radius = 16f };

            CollisionFilter = new CollisionFilter
            {
                CollisionGroup = CollisionFilters.PlayerItemsGroup,
                Category = CollisionFilters.ProjectileCategory,
                Mask = CollisionFilters.ProjectileMask
            };
        }

        public Weapon Parent { get; set; }
        public int Lifetime { get; set; }
        public TrailParticleEntity Trail { get; set; }
        public ProjectileUpdateComponent UpdateComponent { get; set; }

        public override void Update()
        {
            // Movement comes from the component first, so the trail follows the position for this
            // frame.
            UpdateComponent.Update();
            Trail.Position = Position;
        }

        public void Destroy()
        {
            Dead = true;
        }

        /// <summary>
        /// Returns the projectile to its weapon and ends the trail before the base release.
        /// </summary>
        public override void Release()
        {
            Parent.ReleaseProjectile(this);
            Trail.Die();
            base.Release();
        }

        public void OnRemovedFromWorld()
        {

        }

        public override void Draw()
        {
            Engine.Instance.AddSpriteToScene(Position, Sprite);
        }

        /// <summary>
        /// Reacts the same way to every collision, whatever the other collidable is.
        /// </summary>
        public override void HandleCollision(CollisionInfo collisionInfo)
        {
            Parent.PlayDestroyedEffect(this);
            Destroy();
        }
    }
}
