using Microsoft.Xna.Framework;
using PelraFen;
using PelraFen.Collision;
using PelraFen.Entities;
using PelraFen.Steering;
using PelraFen.Utility;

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

		public int Duration { get; set; }

		public void Execute()
		{
		}

		public void Exit()
		{
			GameContext.Current.SteeringManager.UnregisterComponent(_steeringComponent);
		}
	}
}
