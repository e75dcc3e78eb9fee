/*
 * Event carrying the position of the last entity in a destroyed wave.
 */
using PelraFen.Events;
using Microsoft.Xna.Framework;

namespace Nucleus.Events
{
   public class WaveDestroyedEvent : EventBase<WaveDestroyedEvent>
   {
        public Vector2 LastEntityPosition { get; set;}
   }
}
