/*
 * Groups the engine's resource arrays: each kind of resource, from textures and effects to blend
 * states, has its own array paired with an int count field.
 */
using PelraFen.Effects;
using Microsoft.Xna.Framework.Graphics;

namespace PelraFen
{
    public struct EngineResources
    {
        public Texture[] Textures;
        public int TextureCount;

        public Effect[] Effects;
        public int EffectCount;

        public Material[] Materials;
        public int MaterialCount;

        public SpriteFont[] SpriteFont;
        public int SpriteFontCount;

        public VertexBuffer[] VertexBuffers;
        public int VertexBufferCount;

        public IndexBuffer[] IndexBuffers;
        public int IndexBufferCount;

        public BlendState[] BlendStates;
        public int BlendStateCount;
    }
}
