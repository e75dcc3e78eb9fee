/*
 * An event type with no data, raised and subscribed to through the engine's event manager.
 */
using PelraFen.Events;

namespace Nucleus.Events
{
    public class ResetGameEvent : EventBase<ResetGameEvent>
    {
    }
}
