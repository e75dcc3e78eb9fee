/*
 * Holds what every drawable shape shares: engine handles for a vertex buffer and an index buffer,
 * the triangle and vertex counts, and the material to draw with. A subclass sets NumVertices and
 * NumPrimitives and calls CreateBuffers to get handles. It then fills the buffers through the
 * engine and implements Draw to submit them with a transform.
 */
using PelraFen.Effects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PelraFen.Shapes
{
    /// <summary>
    /// The base class for all game object shapes
    /// </summary>
    public abstract class ShapeBase
    {
        /// <summary>
        /// The handle for the vertex buffer
        /// </summary>
        public int VertexBufferHandle { get; set; }

        /// <summary>
        /// The handle for the index buffer
        /// </summary>
        public int IndexBufferHandle { get; set; }

        /// <summary>
        /// The number of triangles in the shape
        /// </summary>
        protected int NumPrimitives;

        /// <summary>
        /// The number of vertices in the shape
        /// </summary>
        protected int NumVertices;

        /// <summary>
        /// The material for the shape
        /// </summary>
        public Material Material { get; set; }

        /// <summary>
        /// A method for drawing the shape
        /// </summary>
        /// <param name="transform">The game object transformation matrix</param>
        public abstract void Draw(Matrix transform);

        /// <summary>
        /// A method to create the buffers in the engine given the neccessary data
        /// </summary>
        /// <param name="vertexCount">The number of vertices</param>
        /// <param name="indexCount">The number of indices</param>
        protected void CreateBuffers(int vertexCount, int indexCount)
        {
            // Both buffers are static and write-only. Vertices use the TwoDTexturedVertex layout
            // and indices are 16-bit shorts, so a shape filled through these handles must use
            // those types and keep every index within the range of a short.
            VertexBufferHandle = Engine.Instance.CreateVertexBuffer(Renderer.BufferType.Static, TwoDTexturedVertex.VertexDecl, vertexCount, BufferUsage.WriteOnly);
            IndexBufferHandle = Engine.Instance.CreateIndexBuffer(Renderer.BufferType.Static, typeof(short), indexCount, BufferUsage.WriteOnly);
        }
    }
}
