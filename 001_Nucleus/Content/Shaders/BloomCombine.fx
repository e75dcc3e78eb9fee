// Placeholder for the bloom combine effect: only the interface the code uses (parameters, samplers, vertex input).
// Built by the effect stand-in (stubs/effects), which writes pass-through shaders; no shader logic here.
float BloomIntensity;
float BaseIntensity;
float BloomSaturation;
float BaseSaturation;

sampler BloomSampler : register(s0);

// The base scene: Apply binds slot 1 from this parameter.
texture BaseTexture;
sampler BaseSampler : register(s1) = sampler_state { Texture = <BaseTexture>; };

technique BloomCombine
{
    pass P0
    {
        PixelShader = compile ps_2_0 BloomCombinePixelShader();
    }
}
