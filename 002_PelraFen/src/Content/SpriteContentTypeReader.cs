/*
 * Reads a Sprite from compiled XNA content in a fixed order: first the origin, rotation, size and
 * colour; then either a texture path or an external material reference; then optional animation
 * data. ContentReader reads the stream in sequence, so the order of these reads must match the
 * order the content was written in. For a texture path, the file name is looked up in a sprite
 * sheet dictionary. A match uses the shared sheet texture with its rectangle; otherwise the
 * texture file is loaded on its own. The material built from it is then looked up in the engine,
 * and registered only if that lookup fails.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using PelraFen.Debug;
using PelraFen.Effects;

namespace PelraFen.Content
{
    public class SpriteContentTypeReader : ContentTypeReader<Sprite>
    {
        private static NLog.Logger _logger = Logging.GetLogger("SpriteContentTypeReader");

        protected override Sprite Read(ContentReader input, Sprite existingInstance)
        {
            // When the content manager passes in an existing instance, it is filled in place, so
            // only fresh loads allocate a sprite through Sprite.New.
            Sprite sprite = existingInstance;

            if (sprite == null)
            {
                sprite = Sprite.New();
            }

            _logger.Debug("Loading sprite...");

            sprite.Origin = input.ReadVector2();
            // Keeps a copy of the origin exactly as read, taken before RescaleOrigin runs at the
            // end.
            sprite.OriginalOrigin = sprite.Origin;
            sprite.Rotation = input.ReadSingle();
            sprite.Width = input.ReadInt32();
            sprite.Height = input.ReadInt32();
            sprite.Color = input.ReadColor();

            // This value sits at this position in the stream, so it is read before the branch even
            // though only the texture branch uses it.
            int blendState = input.ReadInt32();

            string texturePath = input.ReadString();

            if (!string.IsNullOrEmpty(texturePath))
            {
                _logger.Debug("Creating material for texture: {0}", texturePath);

                // Read sprite sheet to determine which texture is needed
                var spriteSheetCoords = Engine.Instance.LoadContent<Dictionary<string, Rectangle>>("sprites/spriteSheet");
                // Both separators are split on, so either path style yields the bare name; for
                // example "a\\b/ship" gives "ship".
                var fileParts = texturePath.Split('/', '\\');
                var fileName = fileParts[fileParts.Length - 1];
                int textureHandle;
                Rectangle? uvRect = null;

                // The name is lowercased before the lookup, so it can only match lowercase keys in
                // the sheet dictionary.
                if (spriteSheetCoords.ContainsKey(fileName.ToLower()))
                {
                    textureHandle = Engine.Instance.LoadTextureFromFile("textures/spriteSheet");
                    uvRect = spriteSheetCoords[fileName.ToLower()];
                }
                else
                {
                    textureHandle = Engine.Instance.LoadTextureFromFile(texturePath);
                }

                // This stays null when the texture was loaded directly rather than from the sheet.
                sprite.TexCoords = uvRect;

                var material = new Material
                {
                    Name = texturePath,
                    EffectHandle = Engine.Instance.CreateEffectFromFile("shaders/sprite"),
                    TextureHandle = textureHandle,
                    BlendStateHandle = blendState,
                };

                // The same binding object goes into the parameter list and onto
                // MatrixTransformBinding, so a change made through either reference reaches one
                // object.
                var matrixTransformBinding = new MatrixEffectParameterBinding { ParameterName = "MatrixTransform" };

                material.EffectParameterBindings.Add(matrixTransformBinding);
                material.MatrixTransformBinding = matrixTransformBinding;

                // The material is passed by ref, so a successful lookup can replace the local copy
                // with one already registered; RegisterMaterial runs only when the lookup fails.
                if (!Engine.Instance.TryGetMaterialHandle(ref material))
                {
                    Engine.Instance.RegisterMaterial(material);
                }

                sprite.Material = material;
            }
            else
            {
                _logger.Debug("Reading external material reference");

                // An empty texture path means the material was written as a separate asset
                // reference.
                sprite.Material = input.ReadExternalReference<Material>();
            }

            // This flag is read after both branches; the animation fields follow in the stream
            // only when it is true.
            var hasAnimation = input.ReadBoolean();

            if (hasAnimation)
            {
                var animation = new AnimationState();
                animation.AutoPlay = input.ReadBoolean();
                animation.FrameHeight = input.ReadInt32();
                animation.FrameWidth = input.ReadInt32();
                animation.FramePadding = input.ReadInt32();
                animation.FrameRate = input.ReadSingle();
                animation.FramesAcross = input.ReadInt32();
                animation.NumFrames = input.ReadInt32();
                // The repeat behaviour is stored as a name and parsed ignoring case; a name that
                // is not in AnimationRepeatBehaviour makes Enum.Parse throw.
                animation.RepeatBehaviour = (AnimationRepeatBehaviour)Enum.Parse(typeof(AnimationRepeatBehaviour), input.ReadString(), true);
                sprite.Animation = animation;
                // This runs one animation update with zero elapsed time, before RescaleOrigin,
                // right after the animation is attached.
                sprite.UpdateAnimation(0);
            }

            sprite.RescaleOrigin();

            return sprite;
        }
    }
}
