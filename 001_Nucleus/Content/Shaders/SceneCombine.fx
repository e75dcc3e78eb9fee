// Placeholder for the scene combine effect: only the interface the code uses (parameters, samplers, vertex input).
// Built by the effect stand-in (stubs/effects), which writes pass-through shaders; no shader logic here.
sampler TextureSampler : register(s0);

technique SceneCombine
{
    pass P0
    {
        PixelShader = compile ps_2_0 SceneCombinePixelShader();
    }
}
