/*
 * Event type with no fields; listeners react to its type alone.
 */
using PelraFen.Events;

namespace Nucleus.Events.Menus
{
    public class MenuUpEvent : EventBase<MenuUpEvent>
    {
    }
}
