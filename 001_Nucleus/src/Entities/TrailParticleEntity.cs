/*
 * Emits particles along the path the entity travelled each frame, at a fixed rate in particles per
 * second. Time left over from one frame is carried into the next, so the spacing stays even
 * whatever the frame length. Spawn sets up the rate and adds the entity to the entity render
 * layer, and Deactivate removes it. Die stops new emission and schedules Kill after the particle
 * system's longest duration, less the time since the last emit, so particles already emitted can
 * run their course.
 */
using System;
using PelraFen;
using PelraFen.Entities;
using PelraFen.Particles;
using PelraFen.Processes;
using Microsoft.Xna.Framework;
using Nucleus.Processes;

namespace Nucleus.Entities
{
    public class TrailParticleEntity : Entity<TrailParticleEntity>
    {
        public ParticleSystem ParticleSystem { get; set; }
        public int ParticlesPerSecond { get; set; }
        public int Lifetime { get; set; }
        public bool DieOfOldAge { get; set; }
        public float VelocityDamping { get; set; }

        private float _lastEmitTime;
        private Vector2 _previousPosition;
        private float _timeBetweenParticles;
        private float _timeLeftOver;
        private bool _dying;

        public void Die()
        {
            _dying = true;

            // Example: LongestDuration 2000 ms and the last emit 500 ms ago gives a wait of 1500
            // ms. The int cast truncates, and the result is clamped to zero if the particles have
            // already expired.
            var timeLeft =
                Math.Max(
                    0, (int)
                        (ParticleSystem.LongestDuration -
                         (GlobalState.Time.TotalGameTime.TotalMilliseconds - _lastEmitTime)
                        ));
            
            var wait = Wait.Create(timeLeft);
            wait.Then(CallBack.Create(Kill));
            ProcessManager.Attach(wait);
        }

        protected override void ResetInstance()
        {
            base.ResetInstance();

            // Pooled instances are reused, so all emission state is cleared here before the next
            // spawn.
            _lastEmitTime = 0;
            _previousPosition = Vector2.Zero;
            _timeBetweenParticles = 0;
            _timeLeftOver = 0;
            _dying = false;
        }

        public override void Spawn()
        {
            base.Spawn();

            // ParticlesPerSecond must be set before Spawn. If it is 0, the float division gives
            // infinity and the loop in Update never emits.
            _timeBetweenParticles = 1/(float) ParticlesPerSecond;
            _previousPosition = Position;

            GameState.Instance.RenderLayers.EntityLayer.Add(this);
        }

        public override void Deactivate()
        {
            base.Deactivate();

            GameState.Instance.RenderLayers.EntityLayer.Remove(this);
        }

        public override void Update()
        {
            base.Update();

            // Once dying, only the base update runs and no new particles are emitted.
            if (_dying)
                return;

            if (DieOfOldAge && GlobalState.Time.TotalGameTime.TotalMilliseconds - SpawnTime > Lifetime)
                Die();

            var dt = (float) GlobalState.Time.ElapsedGameTime.TotalSeconds;

            // A zero frame time would divide by zero in both the velocity and the interpolation
            // factor below.
            if (dt == 0)
                return;

            //Damp the velocity over time till we come to a stop
            Velocity -= VelocityDamping;
            // Velocity is estimated from this frame's displacement, and every particle emitted
            // this frame is given the same value.
            var velocity = (Position - _previousPosition)/dt;

            // Example: at 0.05 s spacing, with dt 0.12 and 0.01 carried over, particles fall at
            // 0.04 s and 0.09 s into the frame, at lerp factors 1/3 and 0.75. Then 0.03 s is
            // carried over.
            var timeLeft = _timeLeftOver + dt;
            var timeUsed = -_timeLeftOver;
            while (timeLeft > _timeBetweenParticles)
            {
                timeUsed += _timeBetweenParticles;
                timeLeft -= _timeBetweenParticles;

                var v = timeUsed/dt;
                var position = Vector2.Lerp(_previousPosition, Position, v);
                ParticleSystem.Trigger(position, velocity);
            }

            _timeLeftOver = timeLeft;
            // Updated on every frame that gets this far, even when no particle was triggered. Die
            // measures from this time.
            _lastEmitTime = (float)GlobalState.Time.TotalGameTime.TotalMilliseconds;
            _previousPosition = Position;
        }

        public override string ToString()
        {
            return string.Format("_timeBetweenParticles = {0}, _previousPosition = {1}, Position = {2}", _timeBetweenParticles, _previousPosition, Position);
        }
    }
}
