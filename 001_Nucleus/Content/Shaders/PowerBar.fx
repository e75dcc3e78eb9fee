// Placeholder for the power bar ring effect: only the interface the code uses (parameters, samplers, vertex input).
// Built by the effect stand-in (stubs/effects), which writes pass-through shaders; no shader logic here.
float4x4 MatrixTransform;
float4 color;

// TwoDTexturedVertex
struct VertexInput
{
    float2 Position : POSITION0;
    float2 TexCoord : TEXCOORD0;
};

void PowerBarVertexShader(VertexInput input);

technique PowerBar
{
    pass P0
    {
        VertexShader = compile vs_2_0 PowerBarVertexShader();
        PixelShader = compile ps_2_0 PowerBarPixelShader();
    }
}
