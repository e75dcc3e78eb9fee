/*
 * Lets a pooled object hold a reference to the Pool it belongs to.
 */
using PelraFen.Resources;

namespace Nucleus
{
    public interface IPoolable<T> where T : class, new()
    {
        Pool<T> Pool { get; set; }
    }
}
