/*
 * An empty event type; the type alone identifies a menu-down signal.
 */
using PelraFen.Events;

namespace Nucleus.Events.Menus
{
    public class MenuDownEvent : EventBase<MenuDownEvent>
    {
    }
}
