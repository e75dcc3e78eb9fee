/*
 * Reads one effect parameter binding of a material, as the elements of the binding list that
 * MaterialContentReader reads: the kind (Float, Vector2, Vector4 or Matrix), the parameter name,
 * then the value as that kind. The binding's Parameter is resolved later, by RegisterMaterial.
 */
using System;
using Microsoft.Xna.Framework.Content;
using PelraFen.Effects;

namespace PelraFen.Content
{
    public class EffectParameterBindingReader : ContentTypeReader<IEffectParameterBinding>
    {
        protected override IEffectParameterBinding Read(ContentReader input, IEffectParameterBinding existingInstance)
        {
            var kind = input.ReadString();
            var parameterName = input.ReadString();

            switch (kind)
            {
                case "Float":
                    return new FloatEffectParameterBinding { ParameterName = parameterName, Value = input.ReadSingle() };
                case "Vector2":
                    return new Vector2EffectParameterBinding { ParameterName = parameterName, Value = input.ReadVector2() };
                case "Vector4":
                    return new Vector4EffectParameterBinding { ParameterName = parameterName, Value = input.ReadVector4() };
                case "Matrix":
                    return new MatrixEffectParameterBinding { ParameterName = parameterName, Value = input.ReadMatrix() };
            }

            throw new ContentLoadException(string.Format("'{0}' isn't a known effect parameter binding kind.", kind));
        }
    }
}
