/*
 * Event data carrying the reason the game ended.
 */
using PelraFen.Events;

namespace Nucleus.Events
{
    public class GameOverEvent : EventBase<GameOverEvent>
    {
        public GameOverReason Reason { get; set; }
    }
}
