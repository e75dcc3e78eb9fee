// Placeholder for the light shafts effect: only the interface the code uses (parameters, samplers, vertex input).
// Built by the effect stand-in (stubs/effects), which writes pass-through shaders; no shader logic here.
float4x4 MatrixTransform;
float density;
float decay;
float weight;
float exposure;
float2 screenLightPos;

texture Texture;
sampler TextureSampler : register(s0) = sampler_state { Texture = <Texture>; };

struct VertexInput
{
    float4 Position : POSITION0;
    float4 Color : COLOR0;
    float2 TexCoord : TEXCOORD0;
};

void LightShaftsVertexShader(VertexInput input);

technique LightShafts
{
    pass P0
    {
        VertexShader = compile vs_2_0 LightShaftsVertexShader();
        PixelShader = compile ps_2_0 LightShaftsPixelShader();
    }
}
