/*
 * Carries no data; the event type itself is the signal.
 */
using PelraFen.Events;
using Microsoft.Xna.Framework;

namespace Nucleus.Events
{
    public class SpeedBoostDeactivatedEvent : EventBase<SpeedBoostDeactivatedEvent>
    {
    }
}
