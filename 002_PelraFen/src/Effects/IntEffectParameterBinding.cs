/*
 * Binds an int effect parameter: SetValue writes Value to the effect, and Lerp blends two ints
 * through float math.
 */
using Microsoft.Xna.Framework;

namespace PelraFen.Effects
{
	public class IntEffectParameterBinding : EffectParameterBinding<int>
	{
		#region Overrides of EffectParameterBinding

		public override void SetValue()
		{
			Parameter.SetValue(Value);
		}

		public override void Lerp(ref int from, ref int to, float amount)
		{
			// The cast truncates toward zero, so from 0 to 3 at amount 0.5 gives 1.5 and stores 1.
			Value = (int) MathHelper.Lerp(from, to, amount);
		}

		public override IEffectParameterBinding Clone()
		{
			return new IntEffectParameterBinding
				{
					ParameterName = ParameterName
				};
		}

		#endregion
	}
}
