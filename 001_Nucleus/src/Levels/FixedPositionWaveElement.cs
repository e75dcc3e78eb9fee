/*
 * Wave element that spawns exactly one bacteria of a fixed type at a fixed position.
 * SpawnNextEntity creates it through EntityFactory, places it, raises a spawn event and sets a
 * flag, so ShouldSpawnEntity stays false until Reset. HasFinishedSpawning returns true at all
 * times, even before the spawn.
 */
using PelraFen.Entities;
using PelraFen.Events;
using Microsoft.Xna.Framework;
using Nucleus.Entities;
using Nucleus.Events;

namespace Nucleus.Levels
{
    public class FixedPositionWaveElement : IWaveElement
    {
        private BacteriaTypes _bacteriaType;
        private Vector2 _position;
        private bool _hasSpawned;

        public FixedPositionWaveElement(BacteriaTypes bacteriaType, Vector2 position)
        {
            _bacteriaType = bacteriaType;
            _position = position;
        }


        public int StartTime { get; set; }

        public void Initialize()
        {
        }

        public bool ShouldSpawnEntity()
        {
            return !_hasSpawned;
        }

        public IEntity SpawnNextEntity()
        {
            IEntity entity = EntityFactory.CreateEntity(_bacteriaType);
            // The position is set before the event is raised so listeners see the final spot.
            entity.Position = _position;
            var spawnEvent = SpawnEntityEvent.New();
            spawnEvent.Entity = entity;
            EventManager.RaiseEvent(spawnEvent);
            _hasSpawned = true;
            return entity;
        }

        public bool HasFinishedSpawning()
        {
            return true;
        }

        public void Reset()
        {
            _hasSpawned = false;
        }

        public void Start(int startTime)
        {
        }
    }
}
