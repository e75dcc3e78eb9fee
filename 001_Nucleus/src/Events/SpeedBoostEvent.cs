/*
 * Event type carrying no data; raising it is the whole signal.
 */
using PelraFen.Events;

namespace Nucleus.Events
{
    public class SpeedBoostEvent : EventBase<SpeedBoostEvent>
    {
    }
}
