/*
 * Joins a bacteria to an avoidance behaviour and a steering behaviour. A ScheduledAction with zero
 * jitter calls ChangeDirection every changeTime: steering picks a new heading, which is then bent
 * around obstacles. UpdateDirection, called by the owner, runs avoidance again on the current
 * direction and normalizes the result.
 */
using System;
using PelraFen;
using PelraFen.Entities;
using PelraFen.Steering;
using Microsoft.Xna.Framework;
using Nucleus.Entities;


namespace Nucleus
{
    public class MovementBehaviour<T> where T : Entity<T>, new()
    {
        private readonly Bacteria<T> _bacteria;
        private readonly AvoidanceBehaviour _avoidanceBehaviour;
        private readonly ISteeringBehaviour _steeringBehaviour;
        private readonly ScheduledAction _scheduledAction;

        /// <summary>
        /// Overwritten from the bacteria's own direction on the first UpdateDirection.
        /// </summary>
        private Vector2 _currentDirection = new Vector2(0, -1);

        public MovementBehaviour(Bacteria<T> bacteria, AvoidanceBehaviour avoidanceBehaviour,
                                 ISteeringBehaviour steeringBehaviour, int changeTime)
        {
            _bacteria = bacteria;
            _avoidanceBehaviour = avoidanceBehaviour;
            _steeringBehaviour = steeringBehaviour;

            _scheduledAction = new ScheduledAction(changeTime, ChangeDirection);
            // The jitter function always returns 0.
            _scheduledAction.TimeJitter = () => 0;
            _scheduledAction.Start();
        }

        public void UpdateDirection()
        {
            _currentDirection = _bacteria.Direction;
            _currentDirection = _avoidanceBehaviour.AvoidObstacles(_bacteria.Position, _currentDirection);
            // Only this path normalizes; ChangeDirection stores the avoidance result as it is.
            _currentDirection.Normalize();
            _bacteria.Direction = _currentDirection;
        }

        private void ChangeDirection()
        {
            _steeringBehaviour.ChangeDirection();
            _bacteria.Direction = _avoidanceBehaviour.AvoidObstacles(_bacteria.Position, _bacteria.Direction);

        }
    }
}
