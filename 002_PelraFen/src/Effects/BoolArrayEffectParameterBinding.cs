/*
 * Binds a bool array to an effect parameter, writing each value into the parameter's elements one
 * by one.
 */
namespace PelraFen.Effects
{
    public class BoolArrayEffectParameterBinding : EffectParameterBinding<bool[]>
    {
        public override void SetValue()
        {
            for (var i = 0; i < Value.Length; ++i)
                Parameter.Elements[i].SetValue(Value[i]);
        }

        /// <summary>
        /// Booleans are not interpolated, so Value keeps whatever it held.
        /// </summary>
        public override void Lerp(ref bool[] from, ref bool[] to, float amount)
        {
            //     do nothing
        }

        public override IEffectParameterBinding Clone()
        {
            // Only ParameterName is carried over to the clone.
            return new BoolArrayEffectParameterBinding { ParameterName = ParameterName };
        }
    }
}
