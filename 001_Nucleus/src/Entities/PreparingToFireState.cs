/*
 * Charge-up state: entering sets the parent's PoweringBeams flag, each tick calls PowerTheBeams,
 * and after 1000 ms it asks the parent to change state; exiting clears the flag.
 */
using PelraFen;

namespace Nucleus.Entities
{
    public class PreparingToFireState : State
    {
        private readonly SpikeyBeamBall _parent;
        
        public PreparingToFireState(SpikeyBeamBall parent)
        {
            _parent = parent;
        }

        public override void Enter()
        {
            base.Enter();
            _parent.PoweringBeams = true;
        }

        public override void Execute()
        {
            if (GlobalState.Time.TotalGameTime.TotalMilliseconds - EnterTime > 1000)
            {
                _parent.ChangeState();
                // Returning skips PowerTheBeams on the tick that requested the change.
                return;
            }

            _parent.PowerTheBeams();
        }

        public override void Exit()
        {
            _parent.PoweringBeams = false;
        }
    }
}
