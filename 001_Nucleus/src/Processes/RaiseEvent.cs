/*
 * A one-shot process. Create stores an event, and the first Update raises it through the event
 * manager and sets Alive to false.
 */
using PelraFen.Events;
using PelraFen.Processes;

namespace Nucleus.Processes
{
	public class RaiseEvent : ProcessBase<RaiseEvent>
	{
		private IEvent _evt;

		public static RaiseEvent Create(IEvent evt)
		{
			var p = New();
			p._evt = evt;
			return p;
		}

		public override void Update(int time)
		{
			EventManager.RaiseEvent(_evt);
			Alive = false;
		}
	}
}
