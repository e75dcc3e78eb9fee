/*
 * Runs an action each time at least the interval has passed since StartTime, then restarts the
 * interval from the current time. A repeat count of -1 never ends the process; any other count
 * ends it once the number of runs reaches it.
 */
using System;
using PelraFen;
using PelraFen.Processes;

namespace Nucleus.Processes
{
    public class Repeat : ProcessBase<Repeat>
    {
        private Action _action;
        private int _repeatCount = -1; //repeat forever
        private int _timesRun;
        private int _interval;

        public static Repeat Create(Action action, int interval, int repeatCount)
        {
            var instance = New();
            instance._action = action;
            instance._interval = interval;
            instance._repeatCount = repeatCount;

            return instance;
        }

        public static Repeat Create(Action action, int interval)
        {
            return Create(action, interval, -1);
        }

        public override void Update(int time)
        {
            if (time - StartTime < _interval)
            {
                return;
            }

            _action();
            _timesRun++;

            if (_repeatCount == -1)
            {
                StartTime = time;
            }
            else
            {
                // Restarting from the run time lets a late frame delay later runs: interval 100
                // with Updates at 0, 130 and 230 runs at 130 and 230.
                StartTime = time;

                if (_timesRun == _repeatCount)
                {
                    Alive = false;
                }
            }
        }
    }
}
