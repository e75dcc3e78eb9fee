// Placeholder for the water effect: only the interface the code uses (parameters, samplers, vertex input).
// Built by the effect stand-in (stubs/effects), which writes pass-through shaders; no shader logic here.
float4x4 MatrixTransform;
float2 screenPos;

texture Texture;
sampler TextureSampler : register(s0) = sampler_state { Texture = <Texture>; };

struct VertexInput
{
    float4 Position : POSITION0;
    float3 Normal : NORMAL0;
    float2 TexCoord : TEXCOORD0;
};

void WaterVertexShader(VertexInput input);

technique Water
{
    pass P0
    {
        VertexShader = compile vs_2_0 WaterVertexShader();
        PixelShader = compile ps_2_0 WaterPixelShader();
    }
}
