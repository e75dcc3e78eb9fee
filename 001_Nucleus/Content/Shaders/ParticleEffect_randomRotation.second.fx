// Second source of this effect: mgcb builds one source only once under names that differ only in case.
// Placeholder for the ParticleEffect_randomRotation effect: only the interface the code uses (parameters, samplers, vertex input).
// Built by the effect stand-in (stubs/effects), which writes pass-through shaders; no shader logic here.
float4x4 MatrixTransform;
float2 ViewportScale;
float CurrentTime;
float Duration;
float DurationRandomness;
float EndVelocity;
float4 MinColor;
float4 MaxColor;
float2 RotateSpeed;
float2 StartSize;
float2 EndSize;
float2 LocalRotation;

texture Texture;
sampler TextureSampler : register(s0) = sampler_state { Texture = <Texture>; };

// ParticleVertex: corner, world position, velocity, random values, birth time.
struct VertexInput
{
    float2 Corner : POSITION0;
    float2 Position : POSITION1;
    float2 Velocity : NORMAL0;
    float4 Random : COLOR0;
    float Time : TEXCOORD0;
};

void ParticleVertexShader(VertexInput input);

technique Particles
{
    pass P0
    {
        VertexShader = compile vs_2_0 ParticleVertexShader();
        PixelShader = compile ps_2_0 ParticlePixelShader();
    }
}
