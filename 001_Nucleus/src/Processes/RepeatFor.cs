/*
 * A process that invokes an action every runEvery ticks of time until repeatForMilliseconds have
 * passed since StartTime.
 */
using PelraFen.Processes;

namespace Nucleus.Processes
{
    public class RepeatFor : ProcessBase<RepeatFor>
    {
        private System.Action _action;
        private int _repeatForMilliseconds;
        private int _runEvery;
        private int _lastRunTime;

        public static RepeatFor Create(System.Action action, int runEvery, int repeatForMilliseconds)
        {
            RepeatFor process = New();
            process._action = action;
            process._runEvery = runEvery;
            process._repeatForMilliseconds = repeatForMilliseconds;

            return process;
        }

        public override void Initialize(int time)
        {
            base.Initialize(time);
            _lastRunTime = time;
        }

        public override void Update(int time)
        {
            if (time - _lastRunTime < _runEvery) { return; }
            _action.Invoke();
            _lastRunTime = time;
            // This is checked after invoking, so the tick that passes the limit still runs. With
            // StartTime 0, runEvery 100 and a limit of 250, the action runs at 100, 200 and 300,
            // then stops.
            if (time - StartTime > _repeatForMilliseconds) { Alive = false; }
        }
    }
}
