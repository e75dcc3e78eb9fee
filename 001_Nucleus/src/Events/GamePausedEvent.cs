/*
 * Event data for a pause, flagging whether the guide caused it.
 */
using PelraFen.Events;

namespace Nucleus.Events
{
    public class GamePausedEvent : EventBase<GamePausedEvent>
    {
        public bool PausedForGuide { get; set; }
    }
}
