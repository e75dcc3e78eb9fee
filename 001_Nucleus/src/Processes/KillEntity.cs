/*
 * A one-shot process: on its first Update it flags the given entity dead and marks itself no
 * longer alive.
 */
using PelraFen.Entities;
using PelraFen.Processes;

namespace Nucleus.Processes
{
	public class KillEntity : ProcessBase<KillEntity>
	{
		private IEntity _entity;

		public static KillEntity Create(IEntity entity)
		{
			var process = New();
			process._entity = entity;
			return process;
		}

		public override void Update(int time)
		{
			_entity.Dead = true;
			Alive = false;
		}
	}
}
