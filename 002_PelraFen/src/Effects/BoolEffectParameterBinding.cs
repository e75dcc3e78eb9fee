/*
 * Binds a boolean shader parameter: SetValue pushes Value and Clone copies only the parameter
 * name.
 */
namespace PelraFen.Effects
{
    public class BoolEffectParameterBinding : EffectParameterBinding<bool>
    {
        public override void SetValue()
        {
            Parameter.SetValue(Value);
        }

        public override void Lerp(ref bool from, ref bool to, float amount)
        {
            // The amount is the only input here: 0.49 gives false, and 0.5 or more gives true.
            if (amount < 0.5)
            {
                Value = false;
                return;
            }

            Value = true;
        }

        public override IEffectParameterBinding Clone()
        {
            return new BoolEffectParameterBinding
            {
                ParameterName = ParameterName
            };
        }
    }
}
