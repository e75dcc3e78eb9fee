/*
 * An event type with no data, which the engine's event manager can raise and deliver to
 * subscribers.
 */
using PelraFen.Events;

namespace Nucleus.Events
{
	public class TutorialFinishedEvent : EventBase<TutorialFinishedEvent>
	{ }
}
