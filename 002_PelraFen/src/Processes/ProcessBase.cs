/*
 * Base for timed processes that are pooled per derived type and can be linked into chains through
 * Next. New takes an instance from the pool and resets its run state, Initialize(time) records the
 * start time, and Update is driven by the caller. Cancel kills the process and everything chained
 * after it, and unchains them. OnRemoved returns the instance to the pool when ReleaseOnRemoval is set.
 */
using PelraFen.Resources;
using PelraFen.Utility;
using Microsoft.Xna.Framework;

namespace PelraFen.Processes
{
    public abstract class ProcessBase<T> : IProcess
        where T : ProcessBase<T>, new()
    {
        private static readonly Pool<ProcessBase<T>> ResourcePool =
            new Pool<ProcessBase<T>>(() => new T());

        protected int StartTime;
        /// <summary>
        /// Derived Update methods can test this to run one-time work on the first tick; Reset sets
        /// it back to true.
        /// </summary>
        protected bool IsFirstUpdate = true;
        private bool _isInitialized;

        protected ProcessBase()
        {
            Alive = true;
            _isInitialized = false;
            EasingType = EasingType.EaseOutCubic;
            ReleaseOnRemoval = true;
        }

        public abstract void Update(int time);

        public bool ReleaseOnRemoval { get; set; }

        public EasingType EasingType { get; set; }

        public IProcess Next { get; set; }

        public bool Alive { get; set; }

        public void OnRemoved()
        {
            if(ReleaseOnRemoval)
                Release();
        }

        public void Release()
        {
            ResourcePool.Release(this);
        }

        public bool IsInitialized()
        {
            return _isInitialized;
        }

        public void Cancel()
        {
            Alive = false;

            // The chain is walked through Next, and each follower is marked dead and given
            // OnRemoved, which pools it if ReleaseOnRemoval is set. The process itself is only
            // marked dead, not removed, and lets go of its chain, so the manager does not hand on
            // to a follower already pooled.
            var processIt = Next;
            while (processIt != null)
            {
                processIt.Alive = false;
                processIt.OnRemoved();
                processIt = processIt.Next;
            }
            Next = null;
        }

        public static T New()
        {
            var t = (T)ResourcePool.New();
            // Reset clears start-up state, liveness and Next, but leaves EasingType and
            // ReleaseOnRemoval as they were from the instance's last use.
            t.Reset();
            return t;
        }

        public void Reset()
        {
            _isInitialized = false;
            Alive = true;
            IsFirstUpdate = true;
            Next = null;
        }

        public bool IsDead()
        {
            return !Alive;
        }

        /// <summary>
        /// Returning the argument lets chains read left to right, e.g. a.Then(b).Then(c) sets
        /// a.Next = b and b.Next = c.
        /// </summary>
        public TProcess Then<TProcess>(TProcess process)
            where TProcess : IProcess
        {
            Next = process;
            return process;
        }

        /// <summary>
        /// Overrides should call this so that StartTime is set and IsInitialized reports true.
        /// </summary>
        public virtual void Initialize(int time)
        {
            StartTime = time;
            _isInitialized = true;
        }
    }
}
