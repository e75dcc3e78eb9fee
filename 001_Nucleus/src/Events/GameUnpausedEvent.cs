/*
 * Event that carries a flag for whether the pause was for the guide.
 */
using PelraFen.Events;

namespace Nucleus.Events
{
    public class GameUnpausedEvent : EventBase<GameUnpausedEvent>
    {
        public bool PausedForGuide { get; set; }
    }
}
