/*
 * Spin-down state of a SpikeyBeamBall that implements IState directly, so it keeps its own start
 * time instead of State.EnterTime. Entering records the time and the current rotation speed; each
 * tick eases RotationSpeed from that speed toward zero over 1000 ms with a sine-in curve and asks
 * the parent to change state once the speed is zero or below.
 */
using PelraFen;
using PelraFen.Utility;

namespace Nucleus.Entities
{
    public class PreparingToSpawnBabies : IState
    {
        private readonly SpikeyBeamBall _parent;
        private int _startTime;
        private float _startRotationSpeed;

        public PreparingToSpawnBabies(SpikeyBeamBall parent)
        {
            _parent = parent;
        }

        public void Enter()
        {
            // Truncated to whole milliseconds by the int cast.
            _startTime = (int)GlobalState.Time.TotalGameTime.TotalMilliseconds;
            _startRotationSpeed = _parent.RotationSpeed;
        }

        public void Execute()
        {
            var timeRunning = (int) GlobalState.Time.TotalGameTime.TotalMilliseconds - _startTime;
            _parent.RotationSpeed = Easing.Ease(EasingType.SineIn, timeRunning, _startRotationSpeed, 0.0f, 1000);                        
            if (_parent.RotationSpeed <= 0)
            {
                _parent.ChangeState();
            }
        }

        public void Exit()
        {
        }
    }
}
