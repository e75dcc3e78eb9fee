/*
 * Builds a Material from compiled content and registers it with the engine. The reads must follow
 * the writer's order exactly: a list of texture paths, an effect path string, then a list of
 * parameter bindings. Textures and the effect are loaded through Engine.Instance, and a binding
 * named "MatrixTransform" is also kept as the material's dedicated matrix binding.
 */
using System.Collections.Generic;
using PelraFen.Effects;
using Microsoft.Xna.Framework.Content;

namespace PelraFen.Content
{
    public class MaterialContentReader : ContentTypeReader<Material>
    {
        protected override Material Read(ContentReader input, Material existingInstance)
        {
            // A supplied existing instance is filled in place rather than replaced.
            var material = existingInstance ?? new Material();

            material.Name = input.AssetName;

            // Each path is loaded through the engine and its handle is appended in list order.
            var textureFilePaths = input.ReadObject<List<string>>();
            foreach (var texturePath in textureFilePaths)
                material.TextureHandles.Add(Engine.Instance.LoadTextureFromFile(texturePath));

            var effectPath = input.ReadString();
            // An empty or null path leaves EffectHandle unassigned.
            if (!string.IsNullOrEmpty(effectPath))
                material.EffectHandle = Engine.Instance.CreateEffectFromFile(effectPath);

            var bindings = input.ReadObject<List<IEffectParameterBinding>>();
            material.EffectParameterBindings.AddRange(bindings);

            // A binding with this name must be a MatrixEffectParameterBinding, or the cast throws
            // InvalidCastException.
            var matrixBinding = material.FindEffectParameterBinding("MatrixTransform");
            if (matrixBinding != null)
            {
                material.MatrixTransformBinding = (MatrixEffectParameterBinding)matrixBinding;
            }

            // Registration happens only after every field is filled, so the engine receives a
            // complete material.
            Engine.Instance.RegisterMaterial(material);

            return material;
        }
    }
}
