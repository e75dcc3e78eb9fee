/*
 * Binds a Vector4 to an effect parameter and can blend between two vectors.
 */
using Microsoft.Xna.Framework;

namespace PelraFen.Effects
{
    public class Vector4EffectParameterBinding : EffectParameterBinding<Vector4>
    {
        public override void SetValue()
        {
            Parameter.SetValue(Value);
        }

        public override void Lerp(ref Vector4 from, ref Vector4 to, float amount)
        {
            Vector4 result;
            // Stores the blend in Value without pushing it, e.g. from (0,0,0,0) to (4,8,0,1) at
            // 0.25 gives (1,2,0,0.25); SetValue must follow for the result to reach the shader.
            Vector4.Lerp(ref from, ref to, amount, out result);
            Value = result;
        }

        public override IEffectParameterBinding Clone()
        {
            return new Vector4EffectParameterBinding{ ParameterName = ParameterName };
        }
    }
}
