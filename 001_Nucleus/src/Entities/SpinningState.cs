/*
 * Idle spin state: each tick it has a 10% chance of asking the parent to change state, so how long
 * it lasts depends on the tick rate, not on elapsed time.
 */
using PelraFen;

namespace Nucleus.Entities
{
    public class SpinningState : State
    {
        private readonly SpikeyBeamBall _parent;
        
        public SpinningState(SpikeyBeamBall parent)
        {
            _parent = parent;
        }

        public override void Execute()
        {
            if (GlobalState.Random.NextDouble() < 0.1)
            {
                _parent.ChangeState();
            }
        }

        public override void Exit()
        {
        }
    }
}
