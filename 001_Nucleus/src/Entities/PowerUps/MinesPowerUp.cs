/*
 * Pickup that grants one mine when something collides with it. While spawned it sits in the entity
 * render layer, and Deactivate takes it out again. On collision it raises spawn events for two
 * effects, adds to GameState.Instance.MineCount and marks itself dead.
 */
using PelraFen;
using PelraFen.Collision;
using PelraFen.Entities;
using Microsoft.Xna.Framework;
using Nucleus.Entities.ParticleSystems;
using Nucleus.Events;
using PelraFen.Events;

namespace Nucleus.Entities.PowerUps
{
    public class MinesPowerUp : Entity<MinesPowerUp>
    {
        public MinesPowerUp()
        {
            Sprite = Engine.Instance.LoadContent<Sprite>("Sprites/mines").Clone(true);

            // The circle matches the sprite's width, so a 32-wide sprite gives a radius of 16.
            CollisionCircle = new BoundingCircle { Radius = Sprite.Width/2 };
            CollisionFilter = new CollisionFilter
                {
                    Category = CollisionFilters.PowerUpCategory,
                    Mask = CollisionFilters.PowerUpMask
                };
            
            Collidable = true;
            // Colliding with the pickup collects it without dealing damage.
            CausesDamageOnImpact = false;

            CastsShadows = true;
            CollisionsActive = true;
        }

        public override void Spawn()
        {
            base.Spawn();
            GameState.Instance.RenderLayers.EntityLayer.Add(this);

        }

        public override void Deactivate()
        {
            base.Deactivate();
            GameState.Instance.RenderLayers.EntityLayer.Remove(this);
        }

        public override void Draw()
        {
            Engine.Instance.AddSpriteToScene(Position, Sprite);
        }

        public override void HandleCollision(CollisionInfo collision)
        {
            base.HandleCollision(collision);

            // This effect is spawned without its Position being set.
            var particles = Entity<MinePickUpEffect>.New();
            var spawnParticlesEvent = EventBase<SpawnEntityEvent>.New();
            spawnParticlesEvent.Entity = particles;
            EventManager.RaiseEvent(spawnParticlesEvent);

            var effect = Entity<PowerUpCollectedEffect>.New();
            // Places the expanding ring at the pickup's location.
            effect.Position = Position;

            var spawnEffect = EventBase<SpawnEntityEvent>.New();
            spawnEffect.Entity = effect;
            EventManager.RaiseEvent(spawnEffect);

            // Each handled collision adds exactly one mine before the pickup is marked dead.
            GameState.Instance.MineCount += 1;
            Dead = true;
        }
    }
}
