namespace PelraFen.Effects
{
    public class BoolArrayEffectParameterBinding : EffectParameterBinding<bool[]>
    {
        public override void SetValue()
        {
            Parameter.SetValue(Value);
        }

        public override void Lerp(ref bool[] from, ref bool[] to, float amount)
        {
            //     do nothing
        }

        public override IEffectParameterBinding Clone()
        {
            return new BoolArrayEffectParameterBinding { ParameterName = ParameterName };
        }
    }
}
