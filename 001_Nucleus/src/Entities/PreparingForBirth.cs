/*
 * A state that brakes the entity from its speed on entry down to zero over a given duration with a
 * cubic ease-in, moving it along its Direction each frame, then asks the entity to change state.
 */
using Microsoft.Xna.Framework;
using PelraFen;
using PelraFen.Entities;
using PelraFen.Utility;

namespace Nucleus.Entities
{
	public class PreparingForBirth : IState
	{
		private readonly IEntity _entity;
		private readonly int _slowDownDuration;
		private int _beginTime;
		private float _startingVelocity;

		public PreparingForBirth(IEntity entity, int slowDownDuration)
		{
			_entity = entity;
			_slowDownDuration = slowDownDuration;
		}

		public void Enter()
		{
			// Enter must run before Execute, because the easing needs this start time and the
			// velocity captured next.
			_beginTime = (int)GlobalState.Time.TotalGameTime.TotalMilliseconds;
			_startingVelocity = _entity.Velocity;
		}

		public void Execute()
		{
			_entity.Velocity = Easing.Ease(EasingType.EaseInCubic, (int)GlobalState.Time.TotalGameTime.TotalMilliseconds - _beginTime, _startingVelocity, 0, _slowDownDuration);
			_entity.Position += _entity.Direction * (_entity.Velocity * (float)GlobalState.Time.ElapsedGameTime.TotalSeconds);

			// Checks for less than or equal, so an eased value that dips below zero still ends the
			// state.
			if (_entity.Velocity <= 0)
			{
				_entity.ChangeState();
			}
		}

		public void Exit()
		{
		}
	}
}
