/*
 * Event type with no data; listeners react to its type alone.
 */
using PelraFen.Events;

namespace Nucleus.Events
{
    public class ResumeGameEvent : EventBase<ResumeGameEvent>
    {
    }
}
