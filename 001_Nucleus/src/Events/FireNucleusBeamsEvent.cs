/*
 * Event type with no data of its own; only its type matters.
 */
using PelraFen.Events;

namespace Nucleus.Events
{
    public class FireNucleusBeamsEvent : EventBase<FireNucleusBeamsEvent>
    {
    }
}
