/*
 * A wave element that never runs out. It always reports spawning as finished, yet it keeps
 * allowing a spawn whenever more than the release interval has passed since the last one. Each
 * spawn builds an entity of the configured type and places it at a random point around the world
 * centre. It then raises a SpawnEntityEvent for the entity and stamps the spawn time.
 */
using System;
using PelraFen;
using PelraFen.Entities;
using PelraFen.Events;
using Microsoft.Xna.Framework;
using Nucleus.Entities;
using Nucleus.Events;

namespace Nucleus.Levels
{
    public class InfiniteWaveElement : IWaveElement
    {
        private readonly BacteriaTypes _bacteriaType;
        private readonly int _releaseInterval;
        private int _lastSpawnTime;

        public InfiniteWaveElement(BacteriaTypes bacteriaType, int releaseInterval)
        {
            _bacteriaType = bacteriaType;
            _releaseInterval = releaseInterval;
        }

        public int SpawnPositionRadius { get; set; }

        public int ItemRadius { get; set; }

        public int StartTime { get; set; }

        public void Initialize()
        {
        }

        public bool ShouldSpawnEntity()
        {
            // The comparison is strictly greater and uses game time in ms. After Reset the last
            // time is 0, so the first check compares the total game time itself.
            return GlobalState.Time.TotalGameTime.TotalMilliseconds - _lastSpawnTime > _releaseInterval;
        }

        public IEntity SpawnNextEntity()
        {
            var entity = EntityFactory.CreateEntity(_bacteriaType);
            entity.Position = GetNextPosition();
            SpawnEntityEvent eventDetails = SpawnEntityEvent.New();
            eventDetails.Entity = entity;
            EventManager.RaiseEvent(eventDetails);
            _lastSpawnTime = (int) (GlobalState.Time.TotalGameTime.TotalMilliseconds);

            return entity;
        }

        public bool HasFinishedSpawning()
        {
            return true;
        }

        public void Reset()
        {
            _lastSpawnTime = 0;
        }

        public void Start(int startTime)
        {
            StartTime = startTime;
        }

        private Vector2 GetNextPosition()
        {
            Vector2 center = GameState.Instance.World.WorldCenter;
            float radius = GameState.Instance.World.WorldRadius - 100;
            double angle = GlobalState.Random.NextDouble();
            // Uniform angle over a full turn.
            double angleInRadians = angle*MathHelper.TwoPi;
            double distance;
            if (SpawnPositionRadius != 0)
            {
                distance = SpawnPositionRadius;
            }
            else
            {
                // The square root spreads points evenly over the disc's area. For example, a world
                // radius of 1000 (900 after the margin) and a draw of 0.25 give 0.5*900 - 100 =
                // 350, which ends up 650 from the centre after the 300 offset below.
                distance = Math.Sqrt(GlobalState.Random.NextDouble())*radius - Math.Max(100, ItemRadius);
            }
            

            return new Vector2((float) (Math.Cos(angleInRadians)*(distance + 300) + center.X),
                               (float) (Math.Sin(angleInRadians)*(distance + 300) + center.Y));
        }

        public void StopSpawning()
        {
        }
    }
}
