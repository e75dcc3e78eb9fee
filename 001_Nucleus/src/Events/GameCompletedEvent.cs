using PelraFen.Events;

namespace Nucleus.Events
{
	/// <summary>
	/// This event indicates that the player has completed the game.
	/// </summary>
	public class GameCompletedEvent : EventBase<GameCompletedEvent>
	{
	}
}
