/*
 * Rebuilds a ParticleSystem when XNA loads it as content, reading every field strictly in the
 * order it was stored. For each emitter it fills a ParticleEmitterSettings and builds a
 * ParticleMaterial whose effect, texture and registration all go through Engine.Instance. It then
 * creates the emitter shape from a type name and reads that shape's parameters. Finally it
 * initialises the emitter and appends it to the system. Any change to the read order must match
 * the stored data's layout exactly, or every later field is misread.
 */
using System;
using PelraFen.Effects;
using PelraFen.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace PelraFen.Content
{
    public class ParticleSystemContentTypeReader : ContentTypeReader<ParticleSystem>
    {
        private static NLog.Logger _logger = Debug.Logging.GetLogger("ParticleSystemContentTypeReader");

        protected override ParticleSystem Read(ContentReader input, ParticleSystem existingInstance)
        {
            // When XNA passes an existing instance, that instance is reused and the new emitters
            // are appended to whatever Emitters it already holds.
            ParticleSystem particleSystem = existingInstance ?? new ParticleSystem();

            _logger.Info("Loading particle system...");

            particleSystem.Name = input.ReadString();

            int emitterCount = input.ReadInt32();
            // The count read just before this sets how many emitter records follow; a count of
            // zero yields a system with only a name.
            for (int i = 0; i < emitterCount; i++)
            {
                var emitter = new ParticleEmitter();
                var material = new ParticleMaterial();
                var settings = new ParticleEmitterSettings();

                emitter.Name = input.ReadString();

                settings.MaxParticles = input.ReadInt32();
                settings.Duration = input.ReadInt32();
                settings.DurationRandomness = input.ReadSingle();
                settings.InitialVelocity = input.ReadSingle();
                settings.EmitterVelocitySensitivity = input.ReadSingle();
                settings.MinHorizontalVelocity = input.ReadSingle();
                settings.MaxHorizontalVelocity = input.ReadSingle();
                settings.MinVerticalVelocity = input.ReadSingle();
                settings.MaxVerticalVelocity = input.ReadSingle();
                settings.EndVelocity = input.ReadSingle();
                settings.MinColor = input.ReadColor();
                settings.MaxColor = input.ReadColor();
                settings.MinRotateSpeed = input.ReadSingle();
                settings.MaxRotateSpeed = input.ReadSingle();
                settings.MinStartSize = input.ReadSingle();
                settings.MaxStartSize = input.ReadSingle();
                settings.MinEndSize = input.ReadSingle();
                settings.MaxEndSize = input.ReadSingle();
                settings.EmitCount = input.ReadInt32();

                // The flag only decides which particle shader is loaded for the material.
                bool directional = input.ReadBoolean();
                if (directional)
                {
                    _logger.Debug("Particle system uses directional particle shader");
                    material.EffectHandle = Engine.Instance.CreateEffectFromFile("shaders\\particleeffect");
                }
                else
                {
                    _logger.Debug("Particle system uses random rotation particle shader");
                    material.EffectHandle = Engine.Instance.CreateEffectFromFile("shaders\\particleeffect_randomRotation");
                }

                string texturePath = input.ReadString();
                // A single trailing backslash is stripped before loading, e.g. 'textures\spark\'
                // becomes 'textures\spark'.
                if (texturePath.EndsWith("\\"))
                    texturePath = texturePath.Substring(0, texturePath.Length - 1);

                material.TextureHandle = Engine.Instance.LoadTextureFromFile(texturePath);
                // The material is registered once its effect and texture handles are set, and
                // before the settings reference it.
                Engine.Instance.RegisterMaterial(material);

                settings.BlendState = GetBlendState(input.ReadString());
                // The shape's type name must resolve through Type.GetType, and the type needs a
                // public parameterless constructor, or creation throws.
                settings.EmitterShape = (IParticleEmitterShape)Activator.CreateInstance(Type.GetType(input.ReadString()));
                settings.Material = material;

                // Each shape record has the same layout after the type name: three floats and a
                // bool. Each branch reads all four so the stream stays aligned, keeping only the
                // values its shape uses. The checks run in this order and the first matching type
                // wins.
                if (settings.EmitterShape is CircleAreaEmitterShape)
                {
                    ((CircleAreaEmitterShape)settings.EmitterShape).Radius = input.ReadSingle();
                    input.ReadSingle();
                    input.ReadSingle();
                    input.ReadBoolean();
                }
                else if (settings.EmitterShape is CircleEmitterShape)
                {
                    var circleShape = (CircleEmitterShape)settings.EmitterShape;
                    circleShape.Radius = input.ReadSingle();
                    input.ReadSingle();
                    input.ReadSingle();
                    circleShape.AlignDirection = input.ReadBoolean();
                }
                else if (settings.EmitterShape is ConeEmitterShape)
                {
                    input.ReadSingle();
                    input.ReadSingle();
                    ((ConeEmitterShape)settings.EmitterShape).ConeWidth = MathHelper.ToRadians(input.ReadSingle());
                    input.ReadBoolean();
                }
                else if (settings.EmitterShape is PointEmitterShape)
                {
                    input.ReadSingle();
                    input.ReadSingle();
                    input.ReadSingle();
                    input.ReadBoolean();
                }
                else if (settings.EmitterShape is DonutEmitterShape)
                {
                    input.ReadSingle();
                    ((DonutEmitterShape)settings.EmitterShape).InnerRadius = input.ReadSingle();
                    input.ReadSingle();
                    input.ReadBoolean();
                }

                emitter.Settings = settings;
                // Initialise runs after Settings is assigned, so the emitter sets itself up from
                // the values just read.
                emitter.Initialise();

                particleSystem.Emitters.Add(emitter);
            }

            return particleSystem;
        }

        /// <summary>
        /// Matches case-insensitively against the four built-in XNA blend states, e.g. 'Additive'
        /// or 'ADDITIVE' gives BlendState.Additive; any other name throws
        /// InvalidOperationException.
        /// </summary>
        private BlendState GetBlendState(string blendState)
        {
            switch (blendState.ToLower())
            {
                case "additive":
                    return BlendState.Additive;
                case "alphablend":
                    return BlendState.AlphaBlend;
                case "nonpremultiplied":
                    return BlendState.NonPremultiplied;
                case "opaque":
                    return BlendState.Opaque;
            }

            throw new InvalidOperationException(string.Format("{0} isn't a recognized blend state for a particle system. You have to use one of the four built in blend states, Additive, AlphaBlend, NonPremultiplied, or Opaque. Suggestions on how to improve this on a stamped addressed envelope to Under the crooked lamp post, Sample Lane, Exampleton.", blendState));
        }
    }
}
