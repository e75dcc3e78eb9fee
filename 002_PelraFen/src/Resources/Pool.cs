/*
 * Keeps released objects in a first-in, first-out queue and hands them out again before creating
 * new ones with the factory it was given. Every pool registers itself with PoolManager when it is
 * constructed. Objects are not reset on the way in or out, so callers must restore any state they
 * rely on. The two-type form passes its argument to the factory only when the queue is empty.
 */
using System;
using System.Collections.Generic;

namespace PelraFen.Resources
{
    public class Pool<T> : IPool where T : class
    {
        private readonly Queue<T> _queue;
        private readonly Func<T> _newRoutine;

        public Pool(Func<T> newRoutine)
        {
            _queue = new Queue<T>();
            _newRoutine = newRoutine;
            PoolManager.RegisterPool(this);
        }

        public Pool(Func<T> newRoutine, int capacity)
            : this(newRoutine)
        {
            // The chained constructor has already registered the pool and made a queue; this
            // replaces that queue with one of the requested initial capacity.
            _queue = new Queue<T>(capacity);
        }

        /// The number of items that are currently available in the pool
        public int Count
        {
            get { return _queue.Count; }
        }

        /// Returns an instance with semantics defined by the constructor
        public T New()
        {
            // The object released longest ago is reused first; an empty queue calls the factory
            // instead.
            return _queue.Count > 0 ? _queue.Dequeue() : _newRoutine();
        }

        public void Release(T item)
        {
            // Duplicates are not checked, so releasing one item twice queues it twice, and two New
            // calls can then return the same object.
            _queue.Enqueue(item);
        }

        public void Clear()
        {
            _queue.Clear();
        }
    }

    public class Pool<U, T> : IPool where T : class
    {
        private readonly Queue<T> _queue;
        private readonly Func<U, T> _newRoutine;

        public Pool(Func<U, T> newRoutine)
        {
            _queue = new Queue<T>();
            _newRoutine = newRoutine;
            PoolManager.RegisterPool(this);
        }

        public Pool(Func<U, T> newRoutine, int capacity)
            : this(newRoutine)
        {
            _queue = new Queue<T>(capacity);
        }

        /// The number of items that are currently available in the pool
        public int Count
        {
            get { return _queue.Count; }
        }

        /// Returns an instance with semantics defined by the constructor
        public T New(U param)
        {
            // An object taken from the queue ignores param, so the argument only affects newly
            // created objects.
            return _queue.Count > 0 ? _queue.Dequeue() : _newRoutine(param);
        }

        public void Release(T item)
        {
            _queue.Enqueue(item);
        }

        public void Clear()
        {
            _queue.Clear();
        }
    }
}
