// Placeholder for the sprite effect: only the interface the code uses (parameters, samplers, vertex input).
// Built by the effect stand-in (stubs/effects), which writes pass-through shaders; no shader logic here.
float4x4 MatrixTransform;

texture Texture;
sampler TextureSampler : register(s0) = sampler_state { Texture = <Texture>; };

struct VertexInput
{
    float4 Position : POSITION0;
    float4 Color : COLOR0;
    float2 TexCoord : TEXCOORD0;
};

void SpriteVertexShader(VertexInput input);

technique Sprite
{
    pass P0
    {
        VertexShader = compile vs_2_0 SpriteVertexShader();
        PixelShader = compile ps_2_0 SpritePixelShader();
    }
}
