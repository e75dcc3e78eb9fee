/*
 * Event that carries an entity through its settable Entity property.
 */
using PelraFen.Entities;
using PelraFen.Events;

namespace Nucleus.Events
{
    public class BacteriaSpawnedEvent : EventBase<BacteriaSpawnedEvent>
    {
        public IEntity Entity { get; set; }
    }
}
