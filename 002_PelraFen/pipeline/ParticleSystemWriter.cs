/*
 * Writes a particle system in the order PelraFen.Content.ParticleSystemContentTypeReader reads it.
 * Every shape gets the same four values after its class name: Radius, InnerRadius, ConeWidth and
 * AlignDirection.
 */
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;

namespace PelraFen.Pipeline
{
    [ContentTypeWriter]
    public class ParticleSystemWriter : ContentTypeWriter<ParticleSystemContent>
    {
        /// <summary>
        /// Fields go out in a fixed order with no names or tags, so the runtime reader must read
        /// the same fields in the same order; a field added here has to be added there at the same
        /// place.
        /// </summary>
        protected override void Write(ContentWriter output, ParticleSystemContent value)
        {
            // Null names become empty strings, since a null string can't be written.
            output.Write(value.Name ?? string.Empty);
            // The emitter count goes first so the reader knows how many emitter records follow.
            output.Write(value.Emitters.Count);

            foreach (var emitter in value.Emitters)
            {
                output.Write(emitter.Name ?? string.Empty);
                output.Write(emitter.MaxParticles);
                output.Write(emitter.Duration);
                output.Write(emitter.DurationRandomness);
                output.Write(emitter.InitialVelocity);
                output.Write(emitter.EmitterVelocitySensitivity);
                output.Write(emitter.MinHorizontalVelocity);
                output.Write(emitter.MaxHorizontalVelocity);
                output.Write(emitter.MinVerticalVelocity);
                output.Write(emitter.MaxVerticalVelocity);
                output.Write(emitter.EndVelocity);
                // Colours are written through the ContentWriter Color overload, one packed value
                // each.
                output.Write(emitter.MinColor);
                output.Write(emitter.MaxColor);
                output.Write(emitter.MinRotateSpeed);
                output.Write(emitter.MaxRotateSpeed);
                output.Write(emitter.MinStartSize);
                output.Write(emitter.MaxStartSize);
                output.Write(emitter.MinEndSize);
                output.Write(emitter.MaxEndSize);
                output.Write(emitter.EmitCount);
                output.Write(emitter.Directional);
                // TexturePath, BlendState and EmitterShape are written as strings; resolving them
                // is left to the reader.
                output.Write(emitter.TexturePath);
                output.Write(emitter.BlendState);
                output.Write(emitter.EmitterShape);
                // All four shape values follow the shape name for every shape, so each emitter
                // record has the same layout whatever its shape.
                output.Write(emitter.Radius);
                output.Write(emitter.InnerRadius);
                output.Write(emitter.ConeWidth);
                output.Write(emitter.AlignDirection);
            }
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            return "PelraFen.Particles.ParticleSystem, PelraFen";
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "PelraFen.Content.ParticleSystemContentTypeReader, PelraFen";
        }
    }
}
