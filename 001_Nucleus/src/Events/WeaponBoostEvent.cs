/*
 * Event type with no payload; raising it is itself the weapon boost signal.
 */
using PelraFen.Events;

namespace Nucleus.Events
{
    public class WeaponBoostEvent : EventBase<WeaponBoostEvent>
    {
    }
}
