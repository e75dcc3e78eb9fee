using System;
using System.Linq;
using PelraFen;
using PelraFen.Effects;
using Microsoft.Xna.Framework;

namespace Nucleus.FX.Bloom
{
    public class GaussianBlurEffect
    {
        private const float BlurAmount = 5.0f;
        private const int SampleCount = 15;

        private readonly FloatArrayEffectParameterBinding _sampleWeightsParameter;
        private readonly Vector2ArrayEffectParameterBinding _sampleOffsetsParameter;

        public GaussianBlurEffect(float xBlur, float yBlur)
        {
            Material = new Material();
            Material.EffectHandle = Engine.Instance.CreateEffectFromFile(@"Shaders\GaussianBlur");
            _sampleOffsetsParameter = new Vector2ArrayEffectParameterBinding();
            _sampleOffsetsParameter.ParameterName = "SampleOffsets";
            _sampleWeightsParameter = new FloatArrayEffectParameterBinding();
            _sampleWeightsParameter.ParameterName = "SampleWeights";

            Material.EffectParameterBindings.Add(_sampleOffsetsParameter);
            Material.EffectParameterBindings.Add(_sampleWeightsParameter);

            Engine.Instance.RegisterMaterial(Material);

            SetBlurEffectParameters(xBlur, yBlur);
        }
        public Material Material { get; set; }

        /// <summary>
        /// Fills the weights and offsets arrays using a gaussian distribution.
        /// </summary>
        void SetBlurEffectParameters(float dx, float dy)
        {
            // The sample weight and offset arrays are both this size.
            float[] sampleWeights = new float[SampleCount];
            Vector2[] sampleOffsets = new Vector2[SampleCount];

            // The first sample always has a zero offset.
            sampleWeights[0] = ComputeGaussian(0);
            sampleOffsets[0] = new Vector2(0);

            // Maintain a sum of all the weighting values.
            float totalWeights = sampleWeights[0];

            // Add pairs of additional sample taps, positioned
            // along a line in both directions from the center.
            for (int i = 0; i < SampleCount / 2; i++)
            {
                // Store weights for the positive and negative taps.
                float weight = ComputeGaussian(i + 1);

                sampleWeights[i * 2 + 1] = weight;
                sampleWeights[i * 2 + 2] = weight;

                totalWeights += weight * 2;

                // To get the maximum amount of blurring from a limited number of
                // pixel shader samples, we take advantage of the bilinear filtering
                // hardware inside the texture fetch unit. If we position our texture
                // coordinates exactly halfway between two texels, the filtering unit
                // will average them for us, giving two samples for the price of one.
                // This allows us to step in units of two texels per sample, rather
                // than just one at a time. The 1.5 offset kicks things off by
                // positioning us nicely in between two texels.
                float sampleOffset = i * 2 + 1.5f;

                Vector2 delta = new Vector2(dx, dy) * sampleOffset;

                // Store texture coordinate offsets for the positive and negative taps.
                sampleOffsets[i * 2 + 1] = delta;
                sampleOffsets[i * 2 + 2] = -delta;
            }

            // Normalize the list of sample weightings, so they will always sum to one.
            for (int i = 0; i < sampleWeights.Length; i++)
            {
                sampleWeights[i] /= totalWeights;
            }

            _sampleWeightsParameter.Value = sampleWeights;
            _sampleOffsetsParameter.Value = sampleOffsets;
        }

        /// <summary>
        /// Evaluates a single point on the gaussian falloff curve.
        /// Used for setting up the blur filter weightings.
        /// </summary>
        static float ComputeGaussian(float n)
        {
            return (float)(1.0 / Math.Sqrt(2 * Math.PI * BlurAmount) * Math.Exp(-(n * n) / (2 * BlurAmount * BlurAmount)));
        }
    }
}
