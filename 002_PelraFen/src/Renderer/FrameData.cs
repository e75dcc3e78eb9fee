/*
 * Per-frame bundle of render inputs: the GameTime plus arrays of sprites, particle systems,
 * indexed vertex buffers, geometries and strings, each array declared next to its own int count
 * field.
 */
using PelraFen.Particles;
using Microsoft.Xna.Framework;

namespace PelraFen.Renderer
{
    public struct FrameData
    {
        public GameTime FrameTime;

        public SpriteInfo[] Sprites;

        public int NumSprites;

        public ParticleSystem[] ParticleSystems;

        public int NumParticleSystems;

        public IndexedVertexBufferInfo[] VertexBufferInfos;

        public int NumVertexBuffers;

        public GeometryInfo[] Geometries;

        public int NumGeometries;

        public StringInfo[] Strings;

        public int NumStrings;
    }
}
