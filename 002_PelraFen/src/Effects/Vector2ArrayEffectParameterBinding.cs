/*
 * Binds a Vector2 array to an effect parameter: SetValue sends Value whole, Lerp blends from and
 * to into Value element by element over Value's length, and Clone copies only ParameterName.
 */
using Microsoft.Xna.Framework;

namespace PelraFen.Effects
{
    public class Vector2ArrayEffectParameterBinding : EffectParameterBinding<Vector2[]>
    {
        public override void SetValue()
        {
            Parameter.SetValue(Value);
        }

        public override void Lerp(ref Vector2[] from, ref Vector2[] to, float amount)
        {
            for (var i = 0; i < Value.Length; ++i)
                Value[i] = Vector2.Lerp(from[i], to[i], amount);
        }

        public override IEffectParameterBinding Clone()
        {
            return new Vector2ArrayEffectParameterBinding { ParameterName = ParameterName };
        }
    }
}
