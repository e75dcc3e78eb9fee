/*
 * A state whose Enter, Execute and Exit do nothing; it only keeps the entity it was given.
 */
using PelraFen.Entities;

namespace Nucleus.Entities
{
	public class GivingBirth : IState
	{
		private readonly IEntity _entity;

		public GivingBirth(IEntity entity)
		{
			_entity = entity;
		}

		public void Enter()
		{
		}

		public void Execute()
		{
		}

		public void Exit()
		{
		}
	}
}
