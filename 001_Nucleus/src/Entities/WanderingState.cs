/*
 * A state that hands the entity to steering: Enter registers a vehicle that wanders while staying
 * inside the world circle and starts a process scaling the entity to the target scale over
 * Duration. Execute does nothing, and Exit only unregisters the steering component; it does not
 * stop the scale process.
 */
using Microsoft.Xna.Framework;
using PelraFen;
using PelraFen.Collision;
using PelraFen.Entities;
using PelraFen.Steering;
using PelraFen.Utility;
using PelraFen.Processes;
using PelraFen.Steering.Behaviours;
using Nucleus.Processes;

namespace Nucleus.Entities
{
	public class WanderingState : IState
	{
		private readonly IEntity _entity;
		private readonly float _targetScale;
		private SteeringComponent _steeringComponent;

		public WanderingState(IEntity entity, float targetScale, int duration)
		{
			_entity = entity;
			_targetScale = targetScale;
			Duration = duration;
		}

		/// <summary>
		/// Read on Enter, so a change takes effect on the next entry.
		/// </summary>
		public int Duration { get; set; }

		public void Enter()
		{
			var stayInsideCircle = StayInsideCircleBehaviour.New();
			stayInsideCircle.Radius = GameState.Instance.World.WorldRadius;
			stayInsideCircle.CircleCenter = GameState.Instance.World.WorldCenter;

			var vehicle = SimpleVehicle.New(WanderingBehaviour.New(), stayInsideCircle);
			// The vehicle starts at the entity's current position.
			vehicle.Position = _entity.Position;
			_steeringComponent = GameContext.Current.SteeringManager.CreateAndRegisterComponent(_entity, vehicle);

			ProcessManager.Attach(ScaleEntity.Create(_entity, _entity.Scale, _targetScale, Duration));
		}

		public void Execute()
		{
		}

		public void Exit()
		{
			// Exit must follow Enter, since it uses the component that Enter stored.
			GameContext.Current.SteeringManager.UnregisterComponent(_steeringComponent);
		}
	}
}
