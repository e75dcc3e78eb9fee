/*
 * Sortable render entry: CompareTo orders by Sort alone, ascending, e.g. 3 before 7; entries with
 * equal keys compare equal whatever their other fields hold.
 */
using System;

namespace PelraFen.Renderer
{
    public struct GeometryInfo : IComparable<GeometryInfo>
    {
        public UInt32 Sort;
        public int MaterialHandle;
        public GeometryPacket Geometry;
        public int Hash;

        public int CompareTo(GeometryInfo other)
        {
            if (Sort < other.Sort)
                return -1;

            return Sort > other.Sort ? 1 : 0;
        }
    }
}
