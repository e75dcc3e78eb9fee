/*
 * Event type with no data; raising it is the whole signal.
 */
using PelraFen.Events;

namespace Nucleus.Events.Menus
{
    public class ReturnToMenuEvent : EventBase<ReturnToMenuEvent>
    {
        
    }
}
