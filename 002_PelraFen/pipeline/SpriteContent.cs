/*
 * Build-time form of a PelraFen.Sprite, read from XML by the stock XmlImporter. Either TexturePath
 * or Material is set: a texture path makes the reader build the sprite's own material, a material
 * names a material asset (from the content root, e.g. "materials/shipMask") that the sprite uses.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content;

namespace PelraFen.Pipeline
{
    public class SpriteContent
    {
        [ContentSerializer(Optional = true)]
        public Vector2 Origin;

        [ContentSerializer(Optional = true)]
        public float Rotation;

        public int Width;
        public int Height;

        [ContentSerializer(Optional = true)]
        public Color Color = Color.White;

        // Index into the engine's blend state table (0 AlphaBlend, 1 Additive, ...).
        [ContentSerializer(Optional = true)]
        public int BlendState;

        [ContentSerializer(Optional = true)]
        public string TexturePath = string.Empty;

        [ContentSerializer(Optional = true)]
        public string Material = string.Empty;

        [ContentSerializer(Optional = true)]
        public AnimationContent Animation;

        // Set by SpriteProcessor from Material.
        [ContentSerializerIgnore]
        public ExternalReference<MaterialContent> MaterialReference;
    }

    public class AnimationContent
    {
        [ContentSerializer(Optional = true)]
        public bool AutoPlay = true;

        public int FrameWidth;
        public int FrameHeight;

        [ContentSerializer(Optional = true)]
        public int FramePadding;

        // Milliseconds per frame.
        [ContentSerializer(Optional = true)]
        public float FrameRate = 100;

        [ContentSerializer(Optional = true)]
        public int FramesAcross = 1;

        [ContentSerializer(Optional = true)]
        public int NumFrames = 1;

        // Reverse, Repeat or Stop.
        [ContentSerializer(Optional = true)]
        public string RepeatBehaviour = "Repeat";
    }
}
