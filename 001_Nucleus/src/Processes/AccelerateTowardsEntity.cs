/*
 * Process that pulls an entity toward a target. On each update it recomputes the direction, so a
 * moving target is followed. Speed starts at zero, grows by acceleration per second, and is
 * clamped to [0, maxSpeed]. Nothing here completes the process.
 */
using PelraFen;
using PelraFen.Entities;
using PelraFen.Processes;
using Microsoft.Xna.Framework;

namespace Nucleus.Processes
{
    public class AccelerateTowardsEntity : ProcessBase<AccelerateTowardsEntity>
    {
        private IEntity _entity;
        private IEntity _target;
        private float _acceleration;
        private float _velocity;
        private float _maxSpeed;

        public static AccelerateTowardsEntity Create(IEntity entity, IEntity target, float acceleration, float maxSpeed)
        {
            AccelerateTowardsEntity process = New();
            process._entity = entity;
            process._target = target;
            process._acceleration = acceleration;
            process._maxSpeed = maxSpeed;
            process._velocity = 0;
            return process;
        }

        public override void Update(int time)
        {
            Vector2 position = _entity.Position;
            Vector2 direction = _target.Position - position;
            // If the two positions coincide, the zero vector is never normalized and the velocity
            // does not grow on that update.
            if (direction == Vector2.Zero) return;
            direction.Normalize();
            float delta = (float)GlobalState.Time.ElapsedGameTime.TotalSeconds;
            _velocity += _acceleration*delta;
            // For example, acceleration 200 and maxSpeed 300 hit the cap after 1.5 seconds; a
            // negative acceleration holds the speed at 0.
            _velocity = MathHelper.Clamp(_velocity, 0, _maxSpeed);
            position += direction*_velocity*delta;
            _entity.Position = position;
        }
    }
}
