/*
 * Event data naming the bacterium that was shot, typed as IBacteria.
 */
using PelraFen.Events;
using Nucleus.Entities;

namespace Nucleus.Events
{
    public class BacteriaShotEvent : EventBase<BacteriaShotEvent>
    {
        public IBacteria Bacteria { get; set; }
    }
}
