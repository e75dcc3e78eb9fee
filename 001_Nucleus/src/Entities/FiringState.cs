/*
 * Beam-firing state of a SpikeyBeamBall. Entering turns the parent's FiringBeams flag on, each
 * tick checks beam collisions, and once FireBeamsDuration milliseconds have passed it asks the
 * parent to change state; exiting clears the flag.
 */
using PelraFen;

namespace Nucleus.Entities
{
    public class FiringState : State
    {
        private readonly SpikeyBeamBall _parent;
        
        public FiringState(SpikeyBeamBall parent)
        {
            _parent = parent;
        }

       
        public override void Enter()
        {
            base.Enter();
            _parent.FiringBeams = true;
        }

        public override void Execute()
        {
            // The cast requires the parent's Settings to be a SpikeyBeamBallSettings, otherwise it
            // throws InvalidCastException.
            if (GlobalState.Time.TotalGameTime.TotalMilliseconds - EnterTime > ((SpikeyBeamBallSettings)_parent.Settings).FireBeamsDuration.Value)
            {
                _parent.ChangeState();
            }

            // Still runs on the tick that requested the state change.
            _parent.CheckBeamCollisions();
        }

        public override void Exit()
        {
            _parent.FiringBeams = false;
        }
    }
}
