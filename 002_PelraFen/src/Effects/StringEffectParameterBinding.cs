/*
 * Links a string to a shader parameter. SetValue hands the current Value to Parameter, and Clone
 * copies only ParameterName into a fresh binding.
 */
namespace PelraFen.Effects
{
    public class StringEffectParameterBinding : EffectParameterBinding<string>
    {
        public override void SetValue()
        {
            Parameter.SetValue(Value);
        }

        public override void Lerp(ref string from, ref string to, float amount)
        {
        }

        public override IEffectParameterBinding Clone()
        {
            return new StringEffectParameterBinding {ParameterName = ParameterName};
        }
    }
}
