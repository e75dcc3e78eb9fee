/*
 * Animates an entity's scale from a start value to a target over a fixed duration, following the
 * chosen easing type, and ends itself once the scale reaches or passes the target. The shorter
 * Create defaults to linear easing, and Update recomputes the scale from the time elapsed since
 * the process started.
 */
using System;
using PelraFen.Entities;
using PelraFen.Processes;
using PelraFen.Utility;

namespace Nucleus.Processes
{
    public class ScaleEntity : ProcessBase<ScaleEntity>
    {
        private IEntity _entity;
        private float _targetScale;
        private int _duration;
        public float InitialScale { get; set; }
        
        public static ScaleEntity Create(IEntity entity, float initialScale, float targetScale, int duration)
        {
            return Create(entity, initialScale, targetScale, duration, EasingType.Linear);
        }

        public static ScaleEntity Create(IEntity entity, float initialScale, float targetScale, int duration, EasingType easingType)
        {
            // A zero duration is refused with an exception before any instance is taken from New.
            if (duration == 0)
            {
                throw new ArgumentException("Can't have a duration of zero for a scale process as it would cause a divide by zero. Just use 1.");
            }

            var scale = New();
            scale._entity = entity;
            scale.InitialScale = initialScale;
            scale._targetScale = targetScale;
            scale._duration = duration;
            scale.EasingType = easingType;
            return scale;
        }

        public override void Update(int time)
        {
            // Ease receives the time elapsed since StartTime, together with the start, target and
            // duration.
            _entity.Scale = (Easing.Ease(EasingType, time - StartTime, InitialScale, _targetScale, _duration));

            // The direction of travel decides the stop test. When growing from 1 to 2, any scale
            // of 2 or more ends the process; when shrinking, reaching or dropping below the target
            // ends it. If the two values are equal, neither test runs and Alive is left as it is.
            if (InitialScale < _targetScale)
            {
                if (_entity.Scale >= _targetScale)
                {
                    Alive = false;
                }
            }

            else if (InitialScale > _targetScale)
            {
                if (_entity.Scale <= _targetScale)
                {
                    Alive = false;
                }
            }
        }
    }
}
