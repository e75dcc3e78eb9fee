/*
 * Makes a collectible that grants a life on contact, capped at nine, then raises events to spawn
 * two pickup effects before marking itself dead. It is added to the entity render layer on Spawn
 * and removed from it on Deactivate.
 */
using PelraFen;
using PelraFen.Collision;
using PelraFen.Entities;
using PelraFen.Events;
using Microsoft.Xna.Framework;
using Nucleus.Events;

namespace Nucleus.Entities.PowerUps
{
    public class ExtraLifePowerUp : Entity<ExtraLifePowerUp>
    {
        public ExtraLifePowerUp()
        {
            // The sprite is cloned for each pickup, and the collision radius is set to half its
            // width.
            Sprite = Engine.Instance.LoadContent<Sprite>("sprites/lifeUp").Clone(false);
            CollisionsActive = true;
            CollisionCircle = new BoundingCircle {Radius = Sprite.Width / 2};
            CollisionFilter = new CollisionFilter
            {
                Category = CollisionFilters.PowerUpCategory,
                Mask = CollisionFilters.PowerUpMask
            };
            Collidable = true;
            CausesDamageOnImpact = false;
            CastsShadows = true;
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

            // Lives rise only while below 9, so 8 becomes 9 but 9 stays 9. The two effects spawn
            // in either case.
            if (GameState.Instance.Lives < 9)
            {
                GameState.Instance.Lives += 1;
            }

            LifeUpPickUpEffect lifeUpEffect = LifeUpPickUpEffect.New();
            
            SpawnEntityEvent spawnLifeUpEffect = SpawnEntityEvent.New();
            spawnLifeUpEffect.Entity = lifeUpEffect;
            EventManager.RaiseEvent(spawnLifeUpEffect);

            PowerUpCollectedEffect collectedEffect = PowerUpCollectedEffect.New();
            // Only the collected effect is given the pickup's position; the life-up effect is
            // spawned without one.
            collectedEffect.Position = Position;

            SpawnEntityEvent spawnCollectedEffect = SpawnEntityEvent.New();
            spawnCollectedEffect.Entity = collectedEffect;
            EventManager.RaiseEvent(spawnCollectedEffect);

            Dead = true;
        }
    }
}
