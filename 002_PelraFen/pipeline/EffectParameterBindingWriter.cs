/*
 * Writes one effect parameter binding for PelraFen.Content.EffectParameterBindingReader: the kind,
 * the parameter name, then the value as that kind.
 */
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;

namespace PelraFen.Pipeline
{
    [ContentTypeWriter]
    public class EffectParameterBindingWriter : ContentTypeWriter<EffectParameterBindingContent>
    {
        /// <summary>
        /// Writes the kind and the parameter name first, because EffectParameterBindingReader
        /// switches on the kind before reading a value of the matching size.
        /// </summary>
        protected override void Write(ContentWriter output, EffectParameterBindingContent value)
        {
            // Kind decides how many floats follow. Names are compared case-sensitively, and any
            // other kind stops the build with InvalidContentException.
            int count;
            switch (value.Kind)
            {
                case "Float":
                    count = 1;
                    break;
                case "Vector2":
                    count = 2;
                    break;
                case "Vector4":
                    count = 4;
                    break;
                case "Matrix":
                    count = 16;
                    break;
                default:
                    throw new InvalidContentException(string.Format("'{0}' is not a binding kind (Float, Vector2, Vector4 or Matrix).", value.Kind));
            }

            output.Write(value.Kind);
            output.Write(value.ParameterName);
            // Writes exactly count floats: a short or null Value is padded with 0 and extra
            // entries are dropped, e.g. a Vector2 with Value {3} writes 3 then 0.
            for (var i = 0; i < count; i++)
                output.Write(value.Value != null && i < value.Value.Length ? value.Value[i] : 0f);
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            // The interface type lets the one reader return any of the four concrete binding
            // classes.
            return "PelraFen.Effects.IEffectParameterBinding, PelraFen";
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "PelraFen.Content.EffectParameterBindingReader, PelraFen";
        }
    }
}
