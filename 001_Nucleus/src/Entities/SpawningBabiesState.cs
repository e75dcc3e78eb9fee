/*
 * Spawn state of a SpikeyBeamBall. Each tick it releases a ring of ten Jellyfish if more than 1000
 * ms have passed since the previous ring and the parent reports fewer than 20 children spawned,
 * and after 3000 ms in the state it asks the parent to change state. Each jellyfish is announced
 * with a SpawnEntityEvent, registered through ChildSpawned and given the parent's ChildDied as its
 * death callback.
 */
using PelraFen;
using PelraFen.Entities;
using PelraFen.Events;
using PelraFen.Utility;
using Microsoft.Xna.Framework;
using Nucleus.Events;
using System;

namespace Nucleus.Entities
{
    public class SpawningBabiesState : State
    {
        private readonly SpikeyBeamBall _parent;
        private readonly int _timeBetweenSpawns;
        /// <summary>
        /// Not reset on entry, so it carries over between visits; it starts at 0, so the first tick
        /// after start-up spawns at once.
        /// </summary>
        private float _lastSpawnTime;
        
        public SpawningBabiesState(SpikeyBeamBall parent)
        {
            _parent = parent;
        }

        public override void Execute()
        {
            var playTime = GlobalState.Time.TotalGameTime.TotalMilliseconds;

            // The limit is checked before a whole ring is added, so with 19 children ten more
            // follow, giving 29.
            if (playTime - _lastSpawnTime > 1000 && _parent.NumChildrenSpawned < 20)
            {
                Spawn();
                _lastSpawnTime = (float)playTime;
            }

            double timeInState = playTime - EnterTime;
            if (timeInState > 3000)
            {
                _parent.ChangeState();
            }
        }

        public override void Exit()
        {
        }

        private void Spawn()
        {
            for (int i = 0; i < 10; i++)
            {
                var jellyfish = Entity<Jellyfish>.New();
                // Jellyfish i sits at i/10 of a full turn on an ellipse whose radii are half the
                // sprite's width and height; i = 0 is directly right of the centre, i = 5 directly
                // left.
                Vector2 position = new Vector2 {
                        X = _parent.Position.X + (float)Math.Cos(i / 10.0f * MathHelper.Pi * 2) * (_parent.Sprite.Width / 2), 
                        Y = _parent.Position.Y + (float)Math.Sin(i / 10.0f * MathHelper.Pi * 2) * (_parent.Sprite.Height / 2) 
                    };
                jellyfish.Position = position;
                jellyfish.ActivationDelay = 0;
                jellyfish.DeathCallback = new Action<Bacteria<Jellyfish>>(_parent.ChildDied);
                // Points outward along the same spoke from the parent's centre.
                var direction = new Vector2 { X = position.X - _parent.Position.X, Y = position.Y - _parent.Position.Y };
                direction.Normalize();
                jellyfish.Direction = direction;

                var spawnEntityEvent = EventBase<SpawnEntityEvent>.New();
                spawnEntityEvent.Entity = jellyfish;
                EventManager.RaiseEvent(spawnEntityEvent);
                _parent.ChildSpawned(jellyfish);
            }
        }
    }
}
