// Placeholder for the textured 2D effect: only the interface the code uses (parameters, samplers, vertex input).
// Built by the effect stand-in (stubs/effects), which writes pass-through shaders; no shader logic here.
float4x4 MatrixTransform;

texture Texture;
sampler TextureSampler : register(s0) = sampler_state { Texture = <Texture>; };

// Textured2DVertex
struct VertexInput
{
    float2 Position : POSITION0;
    float2 TexCoord : TEXCOORD0;
};

void Textured2DVertexShader(VertexInput input);

technique Textured2D
{
    pass P0
    {
        VertexShader = compile vs_2_0 Textured2DVertexShader();
        PixelShader = compile ps_2_0 Textured2DPixelShader();
    }
}
