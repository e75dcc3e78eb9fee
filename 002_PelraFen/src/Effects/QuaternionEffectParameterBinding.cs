/*
 * Binds a Quaternion shader parameter: SetValue pushes Value, Lerp blends with Quaternion.Lerp,
 * and Clone copies only the parameter name.
 */
using Microsoft.Xna.Framework;

namespace PelraFen.Effects
{
    public class QuaternionEffectParameterBinding : EffectParameterBinding<Quaternion>
    {
        public override void SetValue()
        {
            Parameter.SetValue(Value);
        }

        public override void Lerp(ref Quaternion from, ref Quaternion to, float amount)
        {
            Quaternion result;
            // The result goes to a local through out because Value is a property and cannot be
            // passed by reference.
            Quaternion.Lerp(ref from, ref to, amount, out result);
            Value = result;
        }

        public override IEffectParameterBinding Clone()
        {
            return new QuaternionEffectParameterBinding
            {
                ParameterName = ParameterName
            };
        }
    }
}
