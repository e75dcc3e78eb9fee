/*
 * The proxies found by a CollisionGrid query, in the order they were found. The array doubles
 * when full, since an area check can return every collidable.
 */
using System;

namespace PelraFen.Collision
{
    public class CollisionCheckResult
    {
        private const int INITIAL_SIZE = 16;

        public ProxyNode[] ProxyNodes = new ProxyNode[INITIAL_SIZE];
        public int NumNodes;

        public void Clear()
        {
            NumNodes = 0;
        }

        public void AddNode(ProxyNode node)
        {
            if (NumNodes == ProxyNodes.Length)
                Array.Resize(ref ProxyNodes, NumNodes * 2);

            ProxyNodes[NumNodes++] = node;
        }
    }
}
