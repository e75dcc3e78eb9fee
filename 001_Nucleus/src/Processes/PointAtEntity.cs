/*
 * A process that turns one entity to face another on each update. It sets the entity's direction
 * to the unit vector pointing toward the target.
 */
using PelraFen.Entities;
using PelraFen.Processes;
using Microsoft.Xna.Framework;

namespace Nucleus.Processes
{
    public class PointAtEntity : ProcessBase<PointAtEntity>
    {
        private IEntity _entity;
        private IEntity _target;

        public static PointAtEntity Create(IEntity entity, IEntity target)
        {
            var process = New();
            process._entity = entity;
            process._target = target;
            return process;
        }

        public override void Update(int time)
        {
            var dir = _target.Position - _entity.Position;
            // Coincident positions are skipped, because normalizing a zero vector would give NaN
            // components.
            if (dir == Vector2.Zero) return;
            dir.Normalize();
            _entity.Direction = dir;
        }
    }
}
