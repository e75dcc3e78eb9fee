/*
 * Event data carrying the number of the wave that is beginning.
 */
using PelraFen.Events;

namespace Nucleus.Events
{
    public class WaveBeginningEvent : EventBase<WaveBeginningEvent>
    {
        public int WaveNumber { get; set; }
    }
}
