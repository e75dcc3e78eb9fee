/*
 * Builds a material for the BloomCombine shader and registers it with the engine. The four
 * intensity and saturation parameters are bound by name and given the values passed to the
 * constructor. Callers use the Material property to draw the combine pass.
 */
using System.Collections.Generic;
using PelraFen;
using PelraFen.Effects;

namespace Nucleus.FX.Bloom
{
    public class BloomCombineEffect
    {
        public Material Material { get; set; }

        public BloomCombineEffect(float bloomIntensity, float baseIntensity, float bloomSaturation, float baseSaturation)
        {
            Material = new Material {EffectHandle = Engine.Instance.CreateEffectFromFile(@"Shaders\BloomCombine")};
            // Two texture slots are reserved, and both hold handle 0 when construction ends.
            Material.TextureHandles = new List<int> { 0, 0 };

            // Each binding is matched to a shader parameter by its ParameterName, so these strings
            // must match the names the shader declares.
            var bloomIntensityParam = new FloatEffectParameterBinding {ParameterName = "BloomIntensity"};
            var baseIntensityParam = new FloatEffectParameterBinding {ParameterName = "BaseIntensity"};
            var bloomSaturationParam = new FloatEffectParameterBinding {ParameterName = "BloomSaturation",};
            var baseSaturationParam = new FloatEffectParameterBinding {ParameterName = "BaseSaturation",};

            Material.EffectParameterBindings.Add(bloomIntensityParam);
            Material.EffectParameterBindings.Add(baseIntensityParam);
            Material.EffectParameterBindings.Add(bloomSaturationParam);
            Material.EffectParameterBindings.Add(baseSaturationParam);

            Engine.Instance.RegisterMaterial(Material);

            // The values are assigned through the local binding variables after the material has
            // been registered.
            bloomIntensityParam.Value = bloomIntensity;
            baseIntensityParam.Value = baseIntensity;
            bloomSaturationParam.Value = bloomSaturation;
            baseSaturationParam.Value = baseSaturation;
        }
    }
}
