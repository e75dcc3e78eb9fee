/*
 * Describes a vertex made of one 2D position and one 2D normal, so it can be stored in a vertex
 * buffer with a matching VertexDeclaration.
 */
#region Using Statements
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace PelraFen.Shapes
{
    /// <summary>
    /// Custom vertex structure holding a position and a normal.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct VertexPositionNormal : IVertexType
    {
        /// <summary>
        /// Sequential layout keeps Position at byte 0 and Normal at byte 8, which matches the
        /// offsets in VertexDeclaration; each Vector2 is two 4-byte floats, giving a 16-byte
        /// stride.
        /// </summary>
        public Vector2 Position;
        public Vector2 Normal;

        public VertexPositionNormal(Vector2 position, Vector2 normal)
        {
            Position = position;
            Normal = normal;
        }


        // Describe the size of this vertex and its individual members.
        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration
        (
            new VertexElement(0, VertexElementFormat.Vector2, VertexElementUsage.Position, 0),
            new VertexElement(8, VertexElementFormat.Vector2, VertexElementUsage.Normal, 0)
        );


        VertexDeclaration IVertexType.VertexDeclaration
        {
            get { return VertexDeclaration; }
        }
    }
}
