/*
 * Build-time form of a PelraFen.Particles.ParticleSystem: a name and its emitters. EmitterShape is
 * the engine's shape class name; Radius, InnerRadius, ConeWidth (degrees) and AlignDirection are
 * the shape values, each read only by the shapes that have it.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace PelraFen.Pipeline
{
    /// <summary>
    /// Root of the particle system XML asset; ParticleSystemWriter writes Name, then the emitter
    /// count, then each emitter.
    /// </summary>
    public class ParticleSystemContent
    {
        public string Name;

        /// <summary>
        /// Each list entry is an Emitter element; without Optional, the list element itself must be
        /// present in the XML.
        /// </summary>
        [ContentSerializer(CollectionItemName = "Emitter")]
        public List<ParticleEmitterContent> Emitters = new List<ParticleEmitterContent>();
    }

    /// <summary>
    /// Settings of one emitter. Name, MaxParticles, Duration and TexturePath have no Optional
    /// attribute, so the XML must give them; every optional field left out keeps the value set
    /// here.
    /// </summary>
    public class ParticleEmitterContent
    {
        public string Name;
        public int MaxParticles;
        public int Duration;
        [ContentSerializer(Optional = true)] public float DurationRandomness;
        [ContentSerializer(Optional = true)] public float InitialVelocity;
        [ContentSerializer(Optional = true)] public float EmitterVelocitySensitivity;
        [ContentSerializer(Optional = true)] public float MinHorizontalVelocity;
        [ContentSerializer(Optional = true)] public float MaxHorizontalVelocity;
        [ContentSerializer(Optional = true)] public float MinVerticalVelocity;
        [ContentSerializer(Optional = true)] public float MaxVerticalVelocity;
        /// <summary>
        /// Non-zero defaults: EndVelocity 1, both colours white, all four sizes 8 and EmitCount 1;
        /// the other optional numbers and flags default to 0 or false.
        /// </summary>
        [ContentSerializer(Optional = true)] public float EndVelocity = 1;
        [ContentSerializer(Optional = true)] public Color MinColor = Color.White;
        [ContentSerializer(Optional = true)] public Color MaxColor = Color.White;
        [ContentSerializer(Optional = true)] public float MinRotateSpeed;
        [ContentSerializer(Optional = true)] public float MaxRotateSpeed;
        [ContentSerializer(Optional = true)] public float MinStartSize = 8;
        [ContentSerializer(Optional = true)] public float MaxStartSize = 8;
        [ContentSerializer(Optional = true)] public float MinEndSize = 8;
        [ContentSerializer(Optional = true)] public float MaxEndSize = 8;
        [ContentSerializer(Optional = true)] public int EmitCount = 1;
        [ContentSerializer(Optional = true)] public bool Directional;
        public string TexturePath;
        /// <summary>
        /// A blend state given by name, unlike SpriteContent, whose BlendState is an index.
        /// </summary>
        [ContentSerializer(Optional = true)] public string BlendState = "Additive";
        /// <summary>
        /// Full class name of the shape; when left out, the emitter uses the point shape.
        /// </summary>
        [ContentSerializer(Optional = true)] public string EmitterShape = "PelraFen.Particles.PointEmitterShape";
        /// <summary>
        /// The shape values default to 0, and each of them is written whatever the shape.
        /// </summary>
        [ContentSerializer(Optional = true)] public float Radius;
        [ContentSerializer(Optional = true)] public float InnerRadius;
        [ContentSerializer(Optional = true)] public float ConeWidth;
        [ContentSerializer(Optional = true)] public bool AlignDirection;
    }
}
