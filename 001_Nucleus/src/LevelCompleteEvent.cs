/*
 * Event type with no data; only its type tells listeners what happened.
 */
using PelraFen.Events;

namespace Nucleus
{
    public class LevelCompleteEvent: EventBase<LevelCompleteEvent>
    {
    }
}
