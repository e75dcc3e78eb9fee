/*
 * Build-time form of one effect parameter binding of a material. Kind names the binding class:
 * Float, Vector2, Vector4 or Matrix. Value holds the kind's components (1, 2, 4 or 16 floats,
 * a matrix row by row); missing components are 0.
 */
using Microsoft.Xna.Framework.Content;

namespace PelraFen.Pipeline
{
    public class EffectParameterBindingContent
    {
        public string Kind;
        public string ParameterName;

        [ContentSerializer(Optional = true)]
        public float[] Value = new float[0];
    }
}
