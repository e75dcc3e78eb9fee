/*
 * Event with no payload, raised through the engine's event manager.
 */
using PelraFen.Events;

namespace Nucleus.Events
{
    public class WeaponUpgradePickedUpEvent : EventBase<WeaponUpgradePickedUpEvent>
    {
    }
}
