/*
 * A process that eases an entity's velocity down to zero over a duration, moving it along its
 * Direction each frame, and ends once the velocity is exactly zero.
 */
using PelraFen;
using PelraFen.Entities;
using PelraFen.Processes;
using PelraFen.Utility;

namespace Nucleus.Processes
{
	public class StopEntity : ProcessBase<StopEntity>
	{
		private IEntity _entity;
		private int _duration;
		private float _startingVelocity;

		public static StopEntity Create(IEntity entity, int duration)
		{
			var process = New();
			process._entity = entity;
			process._duration = duration;
			return process;
		}

		public override void Initialize(int time)
		{
			base.Initialize(time);
			// Velocity is captured when the process is initialized, not when it is created.
			_startingVelocity = _entity.Velocity;
		}

		public override void Update(int time)
		{
			_entity.Velocity = Easing.Ease(EasingType, time - StartTime, _startingVelocity, 0, _duration);
			// Moves by speed times the frame's elapsed seconds, so distance travelled does not
			// depend on frame rate.
			_entity.Position += _entity.Direction * (_entity.Velocity * (float)GlobalState.Time.ElapsedGameTime.TotalSeconds);

			if (_entity.Velocity == 0)
			{
				Alive = false;
			}
		}
	}
}
