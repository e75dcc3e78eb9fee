using PelraFen.Events;

namespace Nucleus.Events.Menus
{
	/// <summary>
	/// This event indicates an item from the menu was selected.
	/// </summary>
	public class MenuSelectEvent : EventBase<MenuSelectEvent>
	{
	}
}
