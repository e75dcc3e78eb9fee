/*
 * An event with no data, raised to signal that the nucleus beams should stop firing.
 */
using PelraFen.Events;

namespace Nucleus.Events
{
    public class StopFiringNucleusBeamsEvent : EventBase<StopFiringNucleusBeamsEvent>
    {
    }
}
