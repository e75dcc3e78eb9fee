// Placeholder for the gaussian blur effect: only the interface the code uses (parameters, samplers, vertex input).
// Built by the effect stand-in (stubs/effects), which writes pass-through shaders; no shader logic here.
#define SAMPLE_COUNT 15

float2 SampleOffsets[SAMPLE_COUNT];
float SampleWeights[SAMPLE_COUNT];

sampler TextureSampler : register(s0);

technique GaussianBlur
{
    pass P0
    {
        PixelShader = compile ps_2_0 GaussianBlurPixelShader();
    }
}
