/*
 * Links a Quaternion array to a shader parameter. SetValue pushes the current Value to Parameter,
 * and Clone makes a new binding carrying only ParameterName, so the copy starts without the array.
 */
using Microsoft.Xna.Framework;

namespace PelraFen.Effects
{
    public class QuaternionArrayEffectParameterBinding : EffectParameterBinding<Quaternion[]>
    {
        public override void SetValue()
        {
            for (var i = 0; i < Value.Length; ++i)
                Parameter.Elements[i].SetValue(Value[i]);
        }

        public override void Lerp(ref Quaternion[] from, ref Quaternion[] to, float amount)
        {
        }

        public override IEffectParameterBinding Clone()
        {
            return new QuaternionArrayEffectParameterBinding {ParameterName = ParameterName};
        }
    }
}
