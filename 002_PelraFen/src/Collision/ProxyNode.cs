/*
 * Linked-list node that carries an ICollidable; the constructor also sets the collidable's
 * ProxyNode to the new node, so the link runs both ways.
 */
namespace PelraFen.Collision
{
    public class ProxyNode
    {
        public static int NullProxyNodeId = -1;

        public int NodeId;
        public ProxyNode Next;
        public ProxyNode Prev;

        public ICollidable Collidable;

        public ProxyNode(ICollidable collidable)
        {
            Collidable = collidable;
            collidable.ProxyNode = this;
        }
    }
}
