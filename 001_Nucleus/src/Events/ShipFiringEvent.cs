/*
 * Event data carrying the direction of a ship's shot as a Vector2.
 */
using PelraFen.Events;
using Microsoft.Xna.Framework;

namespace Nucleus.Events
{
    public class ShipFiringEvent : EventBase<ShipFiringEvent>
    {
        public Vector2 Direction { get; set; }
    }
}
