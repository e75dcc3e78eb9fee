/*
 * Describes one fixed-capacity cell of a uniform collision grid. ContainedProxyNodes holds the
 * proxies with NumProxies counting the used slots, and NeighbourCellIds with NumNeighbours lists
 * adjacent cells by id.
 */
using System;

namespace PelraFen.Collision
{
    /// <summary>
    /// One discrete section in the uniform world grid.
    /// A cell has a list of proxies that it contains.
    /// A proxy directly or indirectly maintains references to neighbouring proxies.
    /// 
    /// A cell has a pre-allocated size. The size is currently a predetermined const of size int.
    /// If this predetermined is too small, it must be resized at runtime.
    /// </summary>
    public struct Cell
    {
        // A cell has a pointer to its containing proxies and then the number
        // of proxies it contains. It will have to be resized if this preset size is too small.
        public ProxyNode[] ContainedProxyNodes;
        public int NumProxies;

        // Neighbour id's will be used when a Shape needs to easily perform neighbour tests.
        public int[] NeighbourCellIds;
        public int NumNeighbours;

        /// <summary>
        /// Preset size of contained proxies has been reached. A resize is needed.
        /// </summary>
        public void ResizeProxyNodeArray()
        {
            // The new length is twice NumProxies, e.g. 16 to 32, and Array.Resize copies the
            // existing entries while NumProxies stays the same. Cell is a struct, so this must be
            // called on the stored cell, such as an array element, not on a copy.
            Array.Resize(ref ContainedProxyNodes, NumProxies * 2);
        }
    }
}
