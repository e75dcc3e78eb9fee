/*
 * Counts bacteria-shot events and, once past a threshold, spawns a random power-up where the
 * bacteria in the last event was. The event subscription is made in the constructor, and the count
 * is reset on each drop.
 */
using System;
using Nucleus.Events;
using Nucleus.Entities.PowerUps;
using PelraFen;
using PelraFen.Entities;
using PelraFen.Events;
using Microsoft.Xna.Framework;

namespace Nucleus.Entities.PowerUps
{
    public class PowerUpDropManager
    {
        private const int NumBacteriaKilledBeforeDropping = 30;
        private int _bacteriaKilledSinceLastPowerUp;

        public PowerUpDropManager()
        {
            EventManager.Subscribe<BacteriaShotEvent>(BacteriaKilled);
        }

        private void BacteriaKilled(IEvent obj)
        {
            // The postfix increment compares the old count. Events 1 to 31 only count up, and the
            // 32nd, with an old value of 31, drops a power-up.
            if (_bacteriaKilledSinceLastPowerUp++ > NumBacteriaKilledBeforeDropping)
            {
                DropPowerUp(((BacteriaShotEvent) obj).Bacteria.Position);
            }
        }

        public void DropPowerUp(Vector2 position)
        {
            // The reset also happens when DropPowerUp is called directly.
            _bacteriaKilledSinceLastPowerUp = 0;
            IEntity entity = null;

            // Next(10) returns 0 to 9. Values 0–1 give an extra life (20%), 2–5 a weapon (40%) and
            // 6–9 mines (40%). Every value is covered, so entity is set.
            int i = GlobalState.Random.Next(10);

            if (i == 0 || i == 1)
            {
                entity = Entity<ExtraLifePowerUp>.New();
            }
            else if (i >= 2 && i <= 5)
            {
                entity = Entity<WeaponPowerUp>.New();
            }
            else if (i >= 6 && i <= 9)
            {
                entity = Entity<MinesPowerUp>.New();
            }

            entity.Position = position;

            SpawnEntityEvent spawnEntityEvent = EventBase<SpawnEntityEvent>.New();
            spawnEntityEvent.Entity = entity;
            EventManager.RaiseEvent(spawnEntityEvent);
        }
    }
}
