/*
 * Gives each event type pooled creation through its own static pool, with instances taken by New
 * and handed back by Release.
 */
using System;
using PelraFen.Resources;

namespace PelraFen.Events
{
    public abstract class EventBase<T> : IEvent
        where T : EventBase<T>, new()
    {
        /// <summary>
        /// A static field in a generic class exists once per closed type, so each derived event T
        /// has its own pool whose factory builds a T when one is needed.
        /// </summary>
        private static readonly Pool<EventBase<T>> ResourcePool =
            new Pool<EventBase<T>>(() => new T());

        public static T New()
        {
            return (T)ResourcePool.New();
        }

        /// <summary>
        /// The initializer runs on the pooled instance before it is returned, so callers get a
        /// filled-in event from one call.
        /// </summary>
        public static T New(Action<T> initAction)
        {
            var t = (T)ResourcePool.New();

            initAction(t);

            return t;
        }

        public void Release()
        {
            ResourcePool.Release(this);
        }
    }
}
