/*
 * Event carrying a movement direction and an input magnitude for the ship.
 */
using Microsoft.Xna.Framework;
using PelraFen.Events;

namespace Nucleus.Events
{
	public class MoveShipEvent : EventBase<MoveShipEvent>
	{
		public Vector2 Direction { get; set; }
		public float InputLength { get; set; }
	}
}
