/*
 * Holds vertex and index arrays together with their used counts.
 */
namespace PelraFen.Renderer
{
    public struct GeometryPacket
    {
        public Textured2DVertex[] Vertices;
        public short[] Indices;
        public int NumVertices;
        public int NumIndices;

        public GeometryPacket Clone()
        {
            GeometryPacket clonedPacket = new GeometryPacket();

            return clonedPacket;
        }

        /// <summary>
        /// Hashes only the two counts, not the array contents: 4 vertices and 6 indices give
        /// (23*31+4)*31+6 = 22233. The unchecked block lets large values wrap instead of throwing.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 23;

                hash = hash * 31 + NumVertices;
                hash = hash * 31 + NumIndices;                

                return hash;
            }
        }
    }
}
