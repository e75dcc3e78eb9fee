/*
 * Defines the record a sprite queue sorts before drawing, ordered by a single Sort key, and a
 * static helper that hands out GeometryPacket instances for custom geometry.
 */
using System;
using PelraFen.Content;
using PelraFen.Debug;
using PelraFen.Resources;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PelraFen.Renderer
{


    /// <summary>
    /// Data for one queued sprite: position, size, colour, rotation, origin, scale, depth,
    /// optional texture coordinates and the texture, effect, material and blend state handles.
    /// 
    /// Sprites are ordered by their Sort key.
    /// </summary>
    public struct SpriteInfo : IComparable<SpriteInfo>
    {

        /// <summary>
        /// The only field CompareTo looks at. Depth and the handles take part in ordering only if
        /// they are folded into this key.
        /// </summary>
        public uint Sort;


        public Vector2 Position;

        public int Width;
        public int Height;
        public Color Color;

        public float Rotation;
        public Vector2 Origin;

        public float Scale;

        public uint Depth;

        public bool HasTexCoords;
        public int U;
        public int V;
        public int TexWidth;
        public int TexHeight;

        public int TextureHandle;
        public int EffectHandle;
        public int MaterialHandle;
        public int BlendState;


        /// <summary>
        /// Equal keys compare as 0, so sprites with the same Sort have no fixed relative order
        /// under an unstable sort such as Array.Sort or List.Sort. Comparing rather than
        /// subtracting avoids wrap-around with uint keys.
        /// </summary>
        public int CompareTo(SpriteInfo other)
        {
            if (Sort < other.Sort)
                return -1;
            if (Sort == other.Sort)
                return 0;
            return 1;
        }

        
    }

    /// <summary>
    /// Static utility class that can be use to create custom geometry for creating
    /// interesting particle effects or artworks.
    /// </summary>
    public static class GeometryUtility
    {
        public static GeometryPacket CreateSegmentedRectangle(int width, int height, int columns, int rows)
        {
            return new GeometryPacket();
        }

    }
}
