using Microsoft.Xna.Framework;

namespace PelraFen.Effects
{
	// A subclass that defines how to set Vector2 XNA effect parameters
	public class Vector2EffectParameterBinding : EffectParameterBinding<Vector2>
	{
		// Set Vector2 effect parameter
		public override void SetValue()
		{
			Parameter.SetValue(Value);
		}

		// Interpolate between two Vector2 values
		public override void Lerp(ref Vector2 from, ref Vector2 to, float amount)
		{
			Vector2 v;
			Vector2.Lerp(ref from, ref to, amount, out v);
			Value = v;
		}

		public override IEffectParameterBinding Clone()
		{
			return new Vector2EffectParameterBinding
				{
					ParameterName = ParameterName
				};
		}
	}
}
