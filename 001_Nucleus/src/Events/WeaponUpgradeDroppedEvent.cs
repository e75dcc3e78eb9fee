/*
 * Event carrying the dropped WeaponUpgrade in its Upgrade property.
 */
using PelraFen.Events;
using Nucleus.Weapons;

namespace Nucleus.Events
{
    public class WeaponUpgradeDroppedEvent : EventBase<WeaponUpgradeDroppedEvent>
    {
        public WeaponUpgrade Upgrade { get; set; }
    }
}
