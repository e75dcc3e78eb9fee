/*
 * A process that does nothing and ends on the first update more than the delay after StartTime, so
 * it can hold back a chain of processes.
 */
using PelraFen.Processes;

namespace Nucleus.Processes
{
    public class Wait : ProcessBase<Wait>
    {

        private int _delay;


        public static Wait Create(int delay)
        {
            Wait wait = New();
            wait._delay = delay;
            return wait;
        }

        public override void Update(int time)
        {
            if (time - StartTime > _delay) { Alive = false; }
        }
    }
}
