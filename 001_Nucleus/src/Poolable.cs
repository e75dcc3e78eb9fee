/*
 * Base for poolable objects, giving each one a slot for its owning pool.
 */
using PelraFen.Resources;

namespace Nucleus
{
    public abstract class Poolable<T> : IPoolable<T>
        where T : class, new()
    {
        public Pool<T> Pool { get; set; }
    }}
