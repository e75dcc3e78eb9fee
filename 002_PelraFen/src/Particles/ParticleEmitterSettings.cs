/*
 * Tunable values for a particle emitter, mostly given as min/max pairs, with the defaults below
 * used wherever a field isn't set. ParticleSystemContentTypeReader overwrites most of them from
 * content. Gravity and Directional are not read there, so they keep these defaults.
 */
using PelraFen.Effects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PelraFen.Particles
{
    public class ParticleEmitterSettings
    {
        //Performance
        public int MaxParticles = 100;

        //Emitter
        public int Duration = 1;
        public float DurationRandomness;
        public float InitialVelocity;
        public float EmitterVelocitySensitivity = 1.0f;
        public float MinHorizontalVelocity;
        public float MaxHorizontalVelocity;
        public float MinVerticalVelocity;
        public float MaxVerticalVelocity;
        public float EndVelocity = 1.0f;

        //Colour Tint
        public Color MinColor = Color.White;
        public Color MaxColor = Color.White;

        //Rotation
        public float MinRotateSpeed;
        public float MaxRotateSpeed;

        //Scale
        public float MinStartSize = 100.0f;
        public float MaxStartSize = 100.0f;
        public float MinEndSize = 100.0f;
        public float MaxEndSize = 100.0f;

        //Other
        public Vector2 Gravity = Vector2.Zero;
        public int EmitCount;
        public bool Directional = true;

        /// <summary>
        /// Null until assigned; the content reader sets it to a registered ParticleMaterial.
        /// </summary>
        public ParticleMaterial Material;
        /// <summary>
        /// Each settings instance gets its own PointEmitterShape until another shape is assigned.
        /// </summary>
        public IParticleEmitterShape EmitterShape = new PointEmitterShape();

        public BlendState BlendState = BlendState.NonPremultiplied;
    }
}
