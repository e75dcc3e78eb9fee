/*
 * Writes a sprite in the order PelraFen.Content.SpriteContentTypeReader reads it.
 */
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;

namespace PelraFen.Pipeline
{
    [ContentTypeWriter]
    public class SpriteWriter : ContentTypeWriter<SpriteContent>
    {
        /// <summary>
        /// The order of writes is the layout the runtime reader reads; changing one side alone
        /// misreads everything after the change.
        /// </summary>
        protected override void Write(ContentWriter output, SpriteContent value)
        {
            output.Write(value.Origin);
            output.Write(value.Rotation);
            output.Write(value.Width);
            output.Write(value.Height);
            output.Write(value.Color);
            output.Write(value.BlendState);
            // A null texture path is written as empty, which marks a material sprite.
            output.Write(value.TexturePath ?? string.Empty);

            // The material reference is written only for sprites without a texture path, so the
            // reader must check the same empty path before reading it; the reference set by
            // SpriteProcessor is stored relative to this asset.
            if (string.IsNullOrEmpty(value.TexturePath))
                output.WriteExternalReference(value.MaterialReference);

            // A bool flag says whether the animation fields follow.
            output.Write(value.Animation != null);
            if (value.Animation != null)
            {
                output.Write(value.Animation.AutoPlay);
                // Height is written before width, the reverse of the field order, and the reader
                // must match that.
                output.Write(value.Animation.FrameHeight);
                output.Write(value.Animation.FrameWidth);
                output.Write(value.Animation.FramePadding);
                output.Write(value.Animation.FrameRate);
                output.Write(value.Animation.FramesAcross);
                output.Write(value.Animation.NumFrames);
                output.Write(value.Animation.RepeatBehaviour);
            }
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            return "PelraFen.Sprite, PelraFen";
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "PelraFen.Content.SpriteContentTypeReader, PelraFen";
        }
    }
}
