/*
 * Runs an action once its period in milliseconds of game time has passed, either repeatedly or
 * only once. Each instance registers itself with the scheduled action manager when built, and
 * Remove takes it back out. Execute checks the elapsed time and fires. After firing, it restarts
 * the timer from the current time plus an optional jitter. Start restarts the timer and sets
 * HasStarted, and Stop only clears HasStarted.
 */
using System;
using Highscores2;
using PelraFen;
using PelraFen.Collision;
using PelraFen.Entities;
using PelraFen.Events;
using PelraFen.Particles;
using PelraFen.Processes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using NLog;
using Nucleus.Entities;
using Nucleus.Events;
using Nucleus.FX;
using Nucleus.Input;
using Nucleus.Weapons;
using Texture2D = Microsoft.Xna.Framework.Graphics.Texture2D;

namespace Nucleus
{
    public class ScheduledAction
    {
        private readonly RepeatBehaviour _repeatBehaviour;
        private float _lastEventTime;
        private readonly int _period;
        private readonly Action _action;

        /// <summary>
        /// Defaults to repeating forever and starting at once.
        /// </summary>
        public ScheduledAction(int period, Action action) : this(period, action, RepeatBehaviour.Forever, true)
        {
            
        }
        public ScheduledAction(int period, Action action, bool start)
            : this(period, action, RepeatBehaviour.Forever, start)
        {

        }

        public ScheduledAction(int period, Action action, RepeatBehaviour repeatBehaviour, bool start)
        {
            _repeatBehaviour = repeatBehaviour;
            HasStarted = start;
            // The timer starts at construction. Calling Start later restarts it from that moment.
            _lastEventTime = (float) GlobalState.Time.TotalGameTime.TotalMilliseconds;
            _period = period;
            _action = action;
            // No jitter by default. A positive value delays the next firing and a negative value
            // brings it forward.
            TimeJitter = () => 0;

            // Registration happens here, so every instance stays with the manager until Remove is
            // called.
            GameState.Instance.ScheduledActionManager.AddAction(this);
        }

        public bool HasStarted { get; set; }

        public Func<float> TimeJitter { get; set; }

        public void Start()
        {
            _lastEventTime = (float) GlobalState.Time.TotalGameTime.TotalMilliseconds;
            HasStarted = true;
        }

        public void Execute()
        {
            // Example: a period of 1000 and a last event at 5000 fires once the total passes 6000.
            // If the jitter returns 200, the next firing comes after 7200.
            if (GlobalState.Time.TotalGameTime.TotalMilliseconds - _lastEventTime > _period)
            {
                _action.Invoke();
                _lastEventTime = (float)GlobalState.Time.TotalGameTime.TotalMilliseconds + TimeJitter();
                // A one-shot action only stops itself here. It stays registered until Remove is
                // called.
                if (_repeatBehaviour == RepeatBehaviour.Never)
                    Stop();
            }
        }

        public void Stop()
        {
            HasStarted = false;
        }

        public void Remove()
        {
            GameState.Instance.ScheduledActionManager.RemoveAction(this);
        }
    }
}
