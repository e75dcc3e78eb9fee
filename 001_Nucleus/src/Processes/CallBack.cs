/*
 * A one-shot process: its first Update runs the stored action, then sets Alive to false.
 */
using System;
using PelraFen.Processes;

namespace Nucleus.Processes
{
    public class CallBack : ProcessBase<CallBack>
    {
        private Action _callback;

        public static CallBack Create(Action callback)
        {
            var instance = New();
            instance._callback = callback;
            return instance;
        }

        public override void Update(int time)
        {
            _callback();

            Alive = false;
        }
    }
}
