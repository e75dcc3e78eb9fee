/*
 * An event with no data, raised to signal that the nucleus has died.
 */
using PelraFen.Events;

namespace Nucleus.Events
{
    public class NucleusDiedEvent : EventBase<NucleusDiedEvent>
    {
    }
}
