/*
 * Vertex layout of a 2D position plus texture coordinates, for use with XNA vertex buffers.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PelraFen.Shapes
{
    public struct TwoDTexturedVertex : IVertexType
    {
        public Vector2 Position { get; set; }
        public Vector2 TexCoords { get; set; }

        public VertexDeclaration VertexDeclaration
        {
            get { return VertexDecl; }
        }

        /// <summary>
        /// The position sits at byte offset 0, and the texture coordinates start at offset 8, after
        /// the position's two floats.
        /// </summary>
        public static readonly VertexDeclaration VertexDecl = new VertexDeclaration
            (
                new VertexElement(0, VertexElementFormat.Vector2, VertexElementUsage.Position, 0),
                new VertexElement(sizeof (float)*2, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0)
            );

        /// <summary>
        /// 16 bytes: two Vector2 values of 8 bytes each, matching the declaration above.
        /// </summary>
        public static int Stride = 16;

    }
}
