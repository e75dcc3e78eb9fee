/*
 * Links a string to a shader parameter. SetValue sets nothing, as MonoGame has no string parameters, and Clone
 * copies only ParameterName into a fresh binding.
 */
namespace PelraFen.Effects
{
    public class StringEffectParameterBinding : EffectParameterBinding<string>
    {
        public override void SetValue()
        {
            // MonoGame effects have no string parameters to set.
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
