/*
 * Parameters for one indexed draw: int handles for material, vertex buffer and index buffer, the
 * primitive type and index-range fields, plus a Transform matrix and a BlendState.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PelraFen.Renderer
{
    public struct IndexedVertexBufferInfo
    {
        public int MaterialHandle;

		public int VertexBufferHandle;

		public int IndexBufferHandle;

		public PrimitiveType PrimitiveType;

		public int BaseVertex;

		public int MinVertexIndex;

		public int NumVertices;

		public int StartIndex;

		public int PrimitiveCount;

		public Matrix Transform;

        public BlendState BlendState;
    }
}
