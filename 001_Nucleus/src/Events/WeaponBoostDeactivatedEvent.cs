/*
 * Event type without fields; its type is the entire message.
 */
using PelraFen.Events;

namespace Nucleus.Events
{
    public class WeaponBoostDeactivatedEvent : EventBase<WeaponBoostDeactivatedEvent>
    {
    }
}
