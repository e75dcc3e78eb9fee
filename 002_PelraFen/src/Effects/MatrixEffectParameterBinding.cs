/*
 * Binds a Matrix effect parameter: Lerp blends two matrices element by element with Matrix.Lerp
 * and stores the result in Value, which SetValue then writes to the effect parameter.
 */
using Microsoft.Xna.Framework;

namespace PelraFen.Effects
{
	public class MatrixEffectParameterBinding : EffectParameterBinding<Matrix>
	{
		#region Overrides of EffectParameterBinding

		public override void SetValue()
		{
			Parameter.SetValue(Value);
		}

		public override void Lerp(ref Matrix @from, ref Matrix to, float amount)
		{
			Matrix mat;
			Matrix.Lerp(ref @from, ref to, amount, out mat);
			Value = mat;
		}

		public override IEffectParameterBinding Clone()
		{
			return new MatrixEffectParameterBinding
				{
					ParameterName = ParameterName
				};
		}

		#endregion
	}
}
