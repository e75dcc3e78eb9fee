/*
 * An event that carries an entity so that subscribers can spawn it.
 */
using PelraFen.Entities;
using PelraFen.Events;

namespace Nucleus.Events
{
	public class SpawnEntityEvent : EventBase<SpawnEntityEvent>
	{
		public IEntity Entity { get; set; }
	}
}
