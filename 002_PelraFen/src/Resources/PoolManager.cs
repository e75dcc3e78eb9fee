/*
 * Keeps every registered pool in a static list so ClearPools can call Clear on each in
 * registration order. Pools are never removed, and a pool registered twice is cleared twice.
 */
using System.Collections.Generic;

namespace PelraFen.Resources
{
    public static class PoolManager
    {
        private static List<IPool> _pools;

        static PoolManager()
        {
            _pools = new List<IPool>();
        }

        internal static void RegisterPool(IPool pool)
        {
            _pools.Add(pool);
        }

        public static void ClearPools()
        {
            foreach (IPool pool in _pools)
                pool.Clear();
        }
    }
}
