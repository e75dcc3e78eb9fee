/*
 * Binds a texture parameter by handle: Value is an engine texture handle, which Engine.Instance
 * resolves to the texture each time SetValue runs.
 */
namespace PelraFen.Effects
{
    public class TextureEffectParameterBinding : EffectParameterBinding<int>
    {
        public override void SetValue()
        {
            Parameter.SetValue(Engine.Instance.GetTextureByHandle(Value));
        }

        public override void Lerp(ref int from, ref int to, float amount)
        {
        }

        public override IEffectParameterBinding Clone()
        {
            return new TextureEffectParameterBinding
            {
                ParameterName = ParameterName
            };
        }
    }
}
