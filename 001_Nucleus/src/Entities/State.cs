/*
 * Base for timed states: Enter stores the game time in whole milliseconds as EnterTime, so
 * overrides must call base.Enter.
 */
using PelraFen;

namespace Nucleus.Entities
{
    public abstract class State : IState
    {
        protected int EnterTime; 
        
        public abstract void Execute();
        public abstract void Exit();

        public virtual void Enter()
        {
            EnterTime = (int)GlobalState.Time.TotalGameTime.TotalMilliseconds;
        }
    }
}
