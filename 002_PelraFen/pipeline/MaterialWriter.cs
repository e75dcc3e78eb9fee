/*
 * Writes a material in the order PelraFen.Content.MaterialContentReader reads it.
 */
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;

namespace PelraFen.Pipeline
{
    [ContentTypeWriter]
    public class MaterialWriter : ContentTypeWriter<MaterialContent>
    {
        protected override void Write(ContentWriter output, MaterialContent value)
        {
            // WriteObject writes each list through its own type writer, so every binding goes
            // through EffectParameterBindingWriter.
            output.WriteObject(value.Textures);
            // A null effect name is written as an empty string, since a null string can't be
            // written.
            output.Write(value.Effect ?? string.Empty);
            output.WriteObject(value.Bindings);
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            return "PelraFen.Effects.Material, PelraFen";
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "PelraFen.Content.MaterialContentReader, PelraFen";
        }
    }
}
