/*
 * A weapon pickup drawn on the entity layer. Any collision delivered to it raises
 * WeaponUpgradePickedUpEvent, spawns a pickup effect and a collected effect through spawn events,
 * and marks it dead. Spawn adds it to the render layer and Deactivate removes it.
 */
using Nucleus.Events;
using PelraFen;
using PelraFen.Collision;
using PelraFen.Entities;
using PelraFen.Events;
using Microsoft.Xna.Framework;

namespace Nucleus.Entities.PowerUps
{
    public class WeaponPowerUp : Entity<WeaponPowerUp>
    {
        public WeaponPowerUp()
        {
            Sprite = Engine.Instance.LoadContent<Sprite>("sprites/powerUp");
            CollisionsActive = true;
            CollisionCircle = new BoundingCircle {Radius = Sprite.Width / 2};
            // Only category and mask are set here, so CollisionGroup keeps its default, unlike
            // Mine, which sets PlayerItemsGroup.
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

        /// <summary>
        /// The colliding object is not checked, so anything that reaches this method collects the
        /// pickup.
        /// </summary>
        public override void HandleCollision(CollisionInfo collision)
        {
            base.HandleCollision(collision);

            EventManager.RaiseEvent(EventBase<WeaponUpgradePickedUpEvent>.New());

            // No position is given to this effect, unlike the collected effect below, which is
            // placed at the pickup.
            var weaponUpEffect = Entity<WeaponUpPickUpEffect>.New();

            var spawnWeaponUpEffectEvent = EventBase<SpawnEntityEvent>.New();
            spawnWeaponUpEffectEvent.Entity = weaponUpEffect;
            EventManager.RaiseEvent(spawnWeaponUpEffectEvent);

            var powerUpCollectedEffect = Entity<PowerUpCollectedEffect>.New();
            powerUpCollectedEffect.Position = Position;

            var spawnPowerUpCollectedEffectEvent = EventBase<SpawnEntityEvent>.New();
            spawnPowerUpCollectedEffectEvent.Entity = powerUpCollectedEffect;
            EventManager.RaiseEvent(spawnPowerUpCollectedEffectEvent);

            // Dead is set only after the event and both spawn events have been raised.
            Dead = true;
        }
    }
}
