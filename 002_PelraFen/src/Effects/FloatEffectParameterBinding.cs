/*
 * Binds a float shader parameter: SetValue pushes Value to the parameter, Lerp blends linearly
 * (from 2 to 6 at amount 0.25 gives 3), and Clone copies only the parameter name.
 */
using Microsoft.Xna.Framework;

namespace PelraFen.Effects
{
    public class FloatEffectParameterBinding : EffectParameterBinding<float>
    {
        public override void SetValue()
        {
            Parameter.SetValue(Value);
        }

        public override void Lerp(ref float from, ref float to, float amount)
        {
            Value = MathHelper.Lerp(from, to, amount);
        }

        public override IEffectParameterBinding Clone()
        {
            return new FloatEffectParameterBinding
            {
                ParameterName = ParameterName
            };
        }
    }
}
