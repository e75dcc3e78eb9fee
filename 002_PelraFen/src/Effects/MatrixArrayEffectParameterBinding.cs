/*
 * Binds an array of matrices: SetValue pushes the whole array and Lerp blends it element by
 * element.
 */
using Microsoft.Xna.Framework;

namespace PelraFen.Effects
{
    public class MatrixArrayEffectParameterBinding : EffectParameterBinding<Matrix[]>
    {
        public override void SetValue()
        {
            Parameter.SetValue(Value);
        }

        public override void Lerp(ref Matrix[] from, ref Matrix[] to, float amount)
        {
            Matrix result;
            // The loop runs over Value, so Value must already exist and from and to must be at
            // least as long. Results are written into Value's existing array.
            for (var i = 0; i < Value.Length; i++)
            {
                Matrix.Lerp(ref from[i], ref to[i], amount, out result);
                Value[i] = result;
            }
        }

        public override IEffectParameterBinding Clone()
        {
            return new MatrixArrayEffectParameterBinding
            {
                ParameterName = ParameterName
            };
        }
    }
}
