/*
 * Spin-up state that eases the parent's RotationSpeed from 0 to 0.008 over 1000 ms since entry
 * with a sine-in curve and asks the parent to change state once that target is reached.
 */
using PelraFen;
using PelraFen.Utility;

namespace Nucleus.Entities
{    
    public class SpinningUpState : State
    {
        private readonly SpikeyBeamBall _parent;
        
        public SpinningUpState(SpikeyBeamBall parent)
        {
            _parent = parent;
        }

        public override void Execute()
        {
            var timeRunning = (int) (GlobalState.Time.TotalGameTime.TotalMilliseconds - EnterTime);
            _parent.RotationSpeed = Easing.Ease(EasingType.SineIn, timeRunning, 0.0f, 0.008f, 1000);                        
            if (_parent.RotationSpeed >= 0.008f)
            {
                _parent.ChangeState();
            }
        }

        public override void Exit()
        {
        }
    }
}
