/*
 * Defines the per-vertex layout for particles drawn on the GPU and its matching vertex
 * declaration. Field order and declaration offsets must agree, and the shader's input semantics
 * must match the usages declared here.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;

namespace PelraFen.Particles
{
    struct ParticleVertex
    {
        public Short2 Corner;
        public Vector2 Position;
        public Vector2 Velocity;
        public Color Random;
        public float Time;
        public const int SizeInBytes = 7 * sizeof(float);

        /// <summary>
        /// The byte offsets follow the fields: Short2 corner at 0 (4 bytes), position at 4,
        /// velocity at 12, colour at 20, time at 24. The vertex ends at 28, which equals
        /// SizeInBytes (7 * 4).
        /// </summary>
        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration
        (
            new VertexElement(0, VertexElementFormat.Short2, VertexElementUsage.Position, 0),
            new VertexElement(sizeof(short) * 2, VertexElementFormat.Vector2, VertexElementUsage.Position, 1),
            new VertexElement(sizeof(float) * 3, VertexElementFormat.Vector2, VertexElementUsage.Normal, 0),
            new VertexElement(sizeof(float) * 5, VertexElementFormat.Color, VertexElementUsage.Color, 0),
            new VertexElement(sizeof(float) * 6, VertexElementFormat.Single, VertexElementUsage.TextureCoordinate, 0)
        );
    }
}
