/*
 * Event carrying the game world state to switch to when it is raised.
 */
using PelraFen.Events;

namespace Nucleus.Events
{
    public class ChangeGameStateEvent : EventBase<ChangeGameStateEvent>
    {
        public GameWorldState TargetState { get; set;}
    }
}
