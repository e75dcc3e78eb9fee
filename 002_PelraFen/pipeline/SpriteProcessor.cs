/*
 * Turns a sprite's material asset name into a reference to the built material, so that the writer
 * stores it relative to wherever this sprite is built.
 */
using System.IO;
using Microsoft.Xna.Framework.Content.Pipeline;

namespace PelraFen.Pipeline
{
    [ContentProcessor(DisplayName = "Sprite - PelraFen")]
    public class SpriteProcessor : ContentProcessor<SpriteContent, SpriteContent>
    {
        public override SpriteContent Process(SpriteContent input, ContentProcessorContext context)
        {
            if (string.IsNullOrEmpty(input.TexturePath))
            {
                if (string.IsNullOrEmpty(input.Material))
                    throw new InvalidContentException("A sprite needs a TexturePath or a Material.");

                input.MaterialReference = new ExternalReference<MaterialContent>(Path.Combine(context.OutputDirectory, input.Material + ".xnb"));
            }

            return input;
        }
    }
}
