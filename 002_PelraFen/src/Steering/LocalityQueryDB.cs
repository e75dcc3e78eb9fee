/*
 * A locality query database in 2D: the area given by its centre and dimensions is cut into
 * divx × divy bins, plus one more bin for everything outside it. Each bin is a doubly linked list
 * of client proxies. A proxy is relinked only when its new position falls in another bin, and a
 * locality query visits just the bins the query square touches (and the outside bin when the
 * square reaches past the area).
 */
using System;
using Microsoft.Xna.Framework;

namespace PelraFen.Steering
{
    public class LocalityQueryDB
    {
        /// <summary>
        /// Called with the client object, its squared distance from the query centre and the
        /// caller's state object; MapOverAllObjects passes 0 for the distance.
        /// </summary>
        public delegate void LQCallBackFunction(object clientObject, float distanceSquared, object clientQueryState);

        /// <summary>
        /// The database's record of one client object
        /// </summary>
        public class ClientProxy
        {
            /// <summary>
            /// A null Prev marks the head of its bin, whose slot in _bins points at it.
            /// </summary>
            public ClientProxy Prev;
            public ClientProxy Next;
            /// <summary>
            /// Index of the bin holding the proxy, -1 while it is in none
            /// </summary>
            public int Bin = -1;
            public Vector2 Position;
            public object Object;

            public ClientProxy(object clientObject)
            {
                Object = clientObject;
            }
        }

        /// <summary>
        /// Minimum corner of the area, the centre less half the dimensions, e.g. centre (0,0) and
        /// dimensions (100,50) give (-50,-25).
        /// </summary>
        private readonly Vector2 _origin;
        private readonly Vector2 _dimensions;
        private readonly int _divx;
        private readonly int _divy;
        private readonly ClientProxy[] _bins;
        /// <summary>
        /// Index of the outside bin, one past the last grid bin, so _bins has divx × divy + 1
        /// slots.
        /// </summary>
        private readonly int _otherBin;

        public LocalityQueryDB(Vector2 center, Vector2 dimensions, int divx, int divy)
        {
            _origin = center - dimensions / 2f;
            _dimensions = dimensions;
            _divx = divx;
            _divy = divy;
            _otherBin = divx * divy;
            _bins = new ClientProxy[_otherBin + 1];
        }

        /// <summary>
        /// Unlinks the proxy in constant time, and a proxy in no bin is left as it is; the links
        /// and Bin are reset so it can be inserted again.
        /// </summary>
        public void RemoveFromBin(ref ClientProxy proxy)
        {
            if (proxy.Bin < 0)
                return;

            if (proxy.Prev == null)
                _bins[proxy.Bin] = proxy.Next;
            else
                proxy.Prev.Next = proxy.Next;

            if (proxy.Next != null)
                proxy.Next.Prev = proxy.Prev;

            proxy.Prev = null;
            proxy.Next = null;
            proxy.Bin = -1;
        }

        /// <summary>
        /// Position is stored even when the bin doesn't change, so distance tests use the newest
        /// position. A new proxy, with Bin -1, differs from any bin index and so is inserted,
        /// always at the head of the list.
        /// </summary>
        public void UpdateForNewLocation(ref ClientProxy proxy, Vector2 position)
        {
            int newBin = BinForLocation(position);
            proxy.Position = position;

            if (newBin == proxy.Bin)
                return;

            RemoveFromBin(ref proxy);

            proxy.Next = _bins[newBin];
            if (proxy.Next != null)
                proxy.Next.Prev = proxy;
            _bins[newBin] = proxy;
            proxy.Bin = newBin;
        }

        /// <summary>
        /// Selects bins by the query's bounding square, then MapOverBin tests each proxy against
        /// the circle, so corner bins may be visited without hits.
        /// </summary>
        public void MapOverAllObjectsInLocality(Vector2 center, float radius, LQCallBackFunction func, object clientQueryState)
        {
            float minX = center.X - radius;
            float minY = center.Y - radius;
            float maxX = center.X + radius;
            float maxY = center.Y + radius;
            Vector2 end = _origin + _dimensions;
            float radiusSquared = radius * radius;

            // The area is half-open, from _origin up to but not including end, as in
            // BinForLocation; a square that misses it entirely can only reach outside-bin proxies.
            bool completelyOutside = maxX < _origin.X || maxY < _origin.Y || minX >= end.X || minY >= end.Y;
            if (completelyOutside)
            {
                MapOverBin(_otherBin, center, radiusSquared, func, clientQueryState);
                return;
            }

            // If any part of the square lies past the area, outside-bin proxies may be in range,
            // so that bin is visited after the grid.
            bool partlyOut = minX < _origin.X || minY < _origin.Y || maxX >= end.X || maxY >= end.Y;

            // BinIndex clamps, so square edges beyond the area land in the border bins.
            int minBinX = BinIndex(minX, _origin.X, _dimensions.X, _divx);
            int minBinY = BinIndex(minY, _origin.Y, _dimensions.Y, _divy);
            int maxBinX = BinIndex(maxX, _origin.X, _dimensions.X, _divx);
            int maxBinY = BinIndex(maxY, _origin.Y, _dimensions.Y, _divy);

            for (int x = minBinX; x <= maxBinX; x++)
            {
                for (int y = minBinY; y <= maxBinY; y++)
                {
                    // Bins are laid out column by column: bin (x, y) is x × divy + y, e.g. with
                    // divy 3, bin (2, 1) is slot 7.
                    MapOverBin(x * _divy + y, center, radiusSquared, func, clientQueryState);
                }
            }

            if (partlyOut)
                MapOverBin(_otherBin, center, radiusSquared, func, clientQueryState);
        }

        public void MapOverAllObjects(LQCallBackFunction func, object clientQueryState)
        {
            for (int i = 0; i < _bins.Length; i++)
            {
                for (ClientProxy proxy = _bins[i]; proxy != null; proxy = proxy.Next)
                {
                    func(proxy.Object, 0f, clientQueryState);
                }
            }
        }

        private void MapOverBin(int bin, Vector2 center, float radiusSquared, LQCallBackFunction func, object clientQueryState)
        {
            for (ClientProxy proxy = _bins[bin]; proxy != null; proxy = proxy.Next)
            {
                float distanceSquared = (proxy.Position - center).LengthSquared();
                // Only proxies strictly closer than the radius are reported.
                if (distanceSquared < radiusSquared)
                    func(proxy.Object, distanceSquared, clientQueryState);
            }
        }

        private int BinForLocation(Vector2 position)
        {
            Vector2 end = _origin + _dimensions;
            if (position.X < _origin.X || position.Y < _origin.Y || position.X >= end.X || position.Y >= end.Y)
                return _otherBin;

            int x = BinIndex(position.X, _origin.X, _dimensions.X, _divx);
            int y = BinIndex(position.Y, _origin.Y, _dimensions.Y, _divy);
            return x * _divy + y;
        }

        private static int BinIndex(float value, float origin, float size, int divisions)
        {
            // Scales the offset into the area to a division index, e.g. value 30, origin -50, size
            // 100 and 4 divisions give 80 / 100 × 4 = 3.2, so index 3; a value at the far edge
            // gives 4 and is clamped to 3.
            int index = (int)Math.Floor((value - origin) / size * divisions);
            return MathHelper.Clamp(index, 0, divisions - 1);
        }
    }
}
