/*
 * Describes the vertex layout for 2D textured geometry: a position and a texture coordinate of two
 * floats each.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PelraFen.Renderer
{

    public struct Textured2DVertex : IVertexType
    {
        public Vector2 Position;
        public Vector2 TexCoord;

        /// <summary>
        /// Offsets are in bytes. Position takes bytes 0 to 7, so TexCoord starts at 8, matching the
        /// field order.
        /// </summary>
        public static readonly VertexDeclaration VertexDecl =
            new VertexDeclaration(new VertexElement(0,
                                                    VertexElementFormat.Vector2,
                                                    VertexElementUsage.Position,
                                                    0),
                                  new VertexElement(8,
                                                    VertexElementFormat.Vector2,
                                                    VertexElementUsage.TextureCoordinate,
                                                    0));
        /// <summary>
        /// 16 is the full vertex size, 8 + 8, and it has to agree with the declaration.
        /// </summary>
        public static int Stride = 16;

        /// <summary>
        /// IVertexType lets XNA read the layout from the vertex type itself when drawing.
        /// </summary>
        public VertexDeclaration VertexDeclaration
        {
            get { return VertexDecl; }
        }
    }
}
