/*
 * A state that, on every Execute, pins the entity to the rim of its parent blob so the two sprites
 * touch edge to edge.
 */
using PelraFen.Entities;

namespace Nucleus.Entities
{
	public class GrowingUp : IState
	{
		private readonly IEntity _entity;

		public GrowingUp(IEntity entity)
		{
			_entity = entity;
		}

		public void Enter()
		{
		}

		public void Execute()
		{
			// The entity must be a TheBlob with a non-null Parent, or the cast or the Position
			// access fails.
			var grandParent = ((TheBlob) _entity).Parent;
			var dirToCenter = _entity.Position - grandParent.Position;
			dirToCenter.Normalize();

			// Offsets from the parent's centre by both half-widths, e.g. parent width 64 and own
			// width 32 place it 48 units out along the direction.
			_entity.Position = grandParent.Position + dirToCenter * (grandParent.Sprite.Width/2) + dirToCenter * (_entity.Sprite.Width/2);
		}

		public void Exit()
		{
		}
	}
}
