/*
 * Builds and registers a material using the BloomExtract shader, exposing a float binding for its
 * BloomThreshold parameter so callers can set the threshold.
 */
using PelraFen;
using PelraFen.Effects;

namespace Nucleus.FX.Bloom
{
	public class BrightExtractEffect
	{
		public BrightExtractEffect()
		{
			Material = new Material
				{
					EffectHandle = Engine.Instance.CreateEffectFromFile(@"Shaders\BloomExtract")
				};

			BloomExtractShaderParam = new FloatEffectParameterBinding {ParameterName = "BloomThreshold"};
			Material.EffectParameterBindings.Add(BloomExtractShaderParam);
			// Registered only after the binding has been added to the material.
			Engine.Instance.RegisterMaterial(Material);
		}

		public FloatEffectParameterBinding BloomExtractShaderParam { get; private set; }
		public Material Material { get; private set; }
	}
}
