/*
 * Binds a float array to an effect parameter and blends arrays element by element into Value.
 */
using Microsoft.Xna.Framework;

namespace PelraFen.Effects
{
    public class FloatArrayEffectParameterBinding : EffectParameterBinding<float[]>
    {
        public override void SetValue()
        {
            Parameter.SetValue(Value);
        }

        public override void Lerp(ref float[] from, ref float[] to, float amount)
        {
            // Loops over Value.Length and writes into the existing array, so from and to need at
            // least that many elements. For example, from 0 to 10 with amount 0.25 gives 2.5.
            for(var i = 0; i < Value.Length; ++i)
                Value[i] = MathHelper.Lerp(from[i],to[i],amount);
        }

        public override IEffectParameterBinding Clone()
        {
            // The clone copies only ParameterName; Parameter and Value start unset.
            return new FloatArrayEffectParameterBinding
            {
                ParameterName = ParameterName
            };
        }
    }
}
