/*
 * Each Draw builds the lighting in offscreen passes at 512 by 512. The first pass draws masks of
 * nearby shadow casters. A separate target holds cheap gradient lights over black. Each
 * shaft-casting light gets its own target, with the mask drawn over the light, and then one
 * LightShaftEffect quad per such light goes into the shafts target. Finally, the shafts texture
 * and the cheap-light texture are drawn as 4096-unit sprites into the scene's screen-sized target
 * under the camera transform. Effect instances and light-source targets are paired by index and
 * only ever grow, up to the light layer's count.
 */
using System;
using System.Collections.Generic;
using PelraFen;
using PelraFen.Effects;
using PelraFen.Entities;
using PelraFen.Renderer;
using Microsoft.Xna.Framework;
using Nucleus.Entities;
using Nucleus.FX;

namespace Nucleus.Scenes
{
    public class LightShaftsScene : Scene
    {
        public static int MaxLightsPerEffect = 1;

        private readonly SceneDefinition _maskSceneDefinition;
        private SceneDefinition _lightSourceAndMaskSceneDefinition;
        private readonly SceneDefinition _lightShaftsScene;
        private readonly Sprite _expensiveSexyLightsBlendingSprite;
        private int[] _lightSourceRenderTargets;
        private readonly List<LightShaftEffect> _lightShaftEffectInstances;
        private Material _maskTexture;

        private readonly SceneDefinition _cheapLightsSceneDefinition;
        private readonly Sprite _cheapLightBlendingSprite;


        public LightShaftsScene()
        {
            _lightShaftEffectInstances = new List<LightShaftEffect>();
            // Starts with one light-source target, paired with one effect.
            _lightSourceRenderTargets = new int[1];
            _lightSourceRenderTargets[0] = Engine.Instance.CreateRenderTarget(512, 512);
            // Every 512 pass shares this transform: scaling by 0.128 maps 4000 world units onto
            // 512 pixels before the orthographic projection, whose top is y = 0.
            _maskSceneDefinition = new SceneDefinition
                                       {
                                           ClearScreen = true,
                                           ClearColor = Color.Transparent,
                                           UseRenderTarget = true,
                                           RenderTargetHandle = Engine.Instance.CreateRenderTarget(512, 512),
                                           Transform =
                                               Matrix.CreateScale(0.128f, 0.128f, 0)*
                                               Matrix.CreateOrthographicOffCenter(0, 512, 512, 0, 0, 1)
                                       };
            // Wraps the mask render target as a material so it can be drawn as a full-screen quad
            // over each light.
            _maskTexture = new Material
                               {
                                   Name = "LightShaftsMaskTexture",
                                   TextureHandle = _maskSceneDefinition.RenderTargetHandle,
                                   EffectHandle = Engine.Instance.CreateEffectFromFile("shaders/sprite")
                               };
            _maskTexture.EffectParameterBindings.Add(new MatrixEffectParameterBinding {ParameterName = "MatrixTransform"});
            // Index 0 is the binding added on the line above.
            _maskTexture.MatrixTransformBinding = (MatrixEffectParameterBinding) _maskTexture.EffectParameterBindings[0];
            Engine.Instance.RegisterMaterial(_maskTexture);

            _lightShaftsScene = new SceneDefinition
                                    {
                                        ClearScreen = true,
                                        ClearColor = Color.Transparent,
                                        UseRenderTarget = true,
                                        RenderTargetHandle = Engine.Instance.CreateRenderTarget(512, 512),
                                        Transform =
                                            Matrix.CreateScale(0.128f, 0.128f, 0)*
                                            Matrix.CreateOrthographicOffCenter(0, 512, 512, 0, 0, 1)
                                    };

            _cheapLightsSceneDefinition = new SceneDefinition
                                              {
                                                  ClearColor = Color.Black,
                                                  ClearScreen = true,
                                                  Transform =
                                                      Matrix.CreateScale(0.128f, 0.128f, 0)*
                                                      Matrix.CreateOrthographicOffCenter(0, 512, 512, 0, 0, 1),
                                                  UseRenderTarget = true,
                                                  RenderTargetHandle = Engine.Instance.CreateRenderTarget(512, 512)
                                              };

            // There is no target here; Draw assigns each light's target before every render that
            // uses this definition.
            _lightSourceAndMaskSceneDefinition = new SceneDefinition
                                                     {
                                                         ClearScreen = true,
                                                         ClearColor = Color.Transparent,
                                                         UseRenderTarget = true,
                                                         Transform =Matrix.CreateScale(0.128f, 0.128f, 0)*
                                                                      Matrix.CreateOrthographicOffCenter(0, 512, 512, 0, 0, 1)
                                                     };

            var lightShaftEffect = new LightShaftEffect();
            // Effect i always samples light-source target i as its mask texture.
            lightShaftEffect.SetMaskTextureHandle(_lightSourceRenderTargets[0]);
            _lightShaftEffectInstances.Add(lightShaftEffect);

            // The composited result goes to a screen-sized target, not to one of the 512 targets.
            SceneDefinition = new SceneDefinition
                                  {
                                      ClearScreen = true,
                                      ClearColor = Color.Transparent,
                                      UseRenderTarget = true,
                                      RenderTargetHandle =
                                          Engine.Instance.CreateRenderTarget(Engine.Instance.GetScreenWidth(),
                                                                             Engine.Instance.GetScreenHeight()),
                                      Transform = Matrix.Identity
                                  };

            _expensiveSexyLightsBlendingSprite = Engine.Instance.LoadContent<Sprite>("sprites/generalEffects").Clone(true);
            _expensiveSexyLightsBlendingSprite.Depth = 1;
            _expensiveSexyLightsBlendingSprite.Width = 4096;
            _expensiveSexyLightsBlendingSprite.Height = 4096;

            // These sprites read the outputs of the shafts and cheap-light passes, so they show
            // whatever the latest Draw rendered.
            _expensiveSexyLightsBlendingSprite.ChangeTexture(_lightShaftsScene.RenderTargetHandle);
            _cheapLightBlendingSprite = Engine.Instance.LoadContent<Sprite>("sprites/generalEffects").Clone(true);
            _cheapLightBlendingSprite.Depth = 0;
            // Drawn at half alpha (128) with blend state handle 1.
            _cheapLightBlendingSprite.Material.BlendStateHandle = 1;
            _cheapLightBlendingSprite.Color = new Color(255, 255, 255, 128);
            _cheapLightBlendingSprite.Width = 4096;
            _cheapLightBlendingSprite.Height = 4096;
            _cheapLightBlendingSprite.ChangeTexture(_cheapLightsSceneDefinition.RenderTargetHandle);
        }

        public override void Draw()
        {
            // Masks must render first, because the per-light passes below draw the mask target.
            RenderMasks();
            RenderNonPostProcessedLightGradients();

            int lightCount = GameState.Instance.RenderLayers.LightLayer.Count;
            // The growth follows the total light count, not just the shaft-casting lights, so
            // every flagged light has a target. For example, 3 lights and 1 effect add 2 targets
            // at indices 1 and 2, and equal counts add none.
            if (lightCount >= _lightShaftEffectInstances.Count)
            {
                int extraCount = lightCount - _lightShaftEffectInstances.Count;
                int targetIndex = _lightSourceRenderTargets.Length;
                // Array.Resize keeps the existing handles, and the new slots start at the old
                // length.
                Array.Resize(ref _lightSourceRenderTargets, _lightSourceRenderTargets.Length + extraCount);
                for (int i = 0; i < extraCount; i++)
                {
                    _lightSourceRenderTargets[targetIndex] = Engine.Instance.CreateRenderTarget(512, 512);
                    var newEffect = new LightShaftEffect();
                    newEffect.SetMaskTextureHandle(_lightSourceRenderTargets[targetIndex]);
                    _lightShaftEffectInstances.Add(newEffect);
                    targetIndex++;
                }
            }

            int drawCount = 0;
            int backBufferIndex = 0;
            List<IEntity> entities = GameState.Instance.RenderLayers.LightLayer;

            // Both loops skip the same lights in the same order, so backBufferIndex and drawCount
            // match and each effect reads the target holding its own light.
            foreach (IEntity entity in entities)
            {
                // The light layer must hold only Light entities, or this cast throws.
                var light = (Light) entity;
                if (!light.DrawLightShaftsEffect) { continue; }

                Engine.Instance.BeginScene();
                light.Draw();
                // 4000 units scale to 512 pixels, the full target size, which lays the occluder
                // mask over the light.
                Engine.Instance.AddFullScreenQuad(ref _maskTexture, 4000, 4000, Color.White, 1);
                _lightSourceAndMaskSceneDefinition.RenderTargetHandle = _lightSourceRenderTargets[backBufferIndex];
                Engine.Instance.RenderScene(_lightSourceAndMaskSceneDefinition);
                backBufferIndex++;
            }

            Engine.Instance.BeginScene();

            foreach (IEntity entity in entities)
            {
                var light = (Light) entity;
                if (!light.DrawLightShaftsEffect) { continue; }

                LightShaftEffect effect = _lightShaftEffectInstances[drawCount];
                effect.MatrixTransform.Value = Matrix.CreateScale(0.128f, 0.128f, 0) *
                               Matrix.CreateOrthographicOffCenter(0, 512, 512, 0, 0, 1);

                effect.Decay.Value = light.Decay;
                effect.Density.Value = light.Density;
                effect.Exposure.Value = light.Exposure.Value;
                effect.Weight.Value = light.Weight;
                // Maps the world position to clip space [-1, 1] and then to texture coordinates
                // [0, 1] with Y flipped. World (2000, 2000) becomes (0.5, 0.5), and world (0, 0)
                // becomes (0, 0).
                Vector2 p = Vector2.Transform(light.Position, Matrix.CreateScale(0.128f, 0.128f, 0)*Matrix.CreateOrthographicOffCenter(0, 512, 512, 0, 0, 1));
                p.X =  p.X * 0.5f + 0.5f;
                p.Y = -p.Y * 0.5f + 0.5f;
                effect.ScreenLightPosition.Value = p;
                var material = effect.Material;
                Engine.Instance.AddFullScreenQuad(ref material, 4000, 4000, Color.White, 1);
                drawCount++;
            }

            // All effect quads are queued in one scene, so they render together into the shafts
            // target.
            Engine.Instance.RenderScene(_lightShaftsScene);

            CompositeLightShaftEffectsAndCheapLights();
        }

        private void CompositeLightShaftEffectsAndCheapLights()
        {
            BeginScene();
            Engine.Instance.AddSpriteToScene(Vector2.Zero, _expensiveSexyLightsBlendingSprite);
            Engine.Instance.AddSpriteToScene(Vector2.Zero, _cheapLightBlendingSprite);
            // Set each frame so the composite follows the camera's current view.
            SceneDefinition.Transform = GameState.Instance.Camera.Transform;
            EndScene();
        }

        private void RenderMasks()
        {
            Engine.Instance.BeginScene();

            List<IEntity> thingsThatCastShadows = GameState.Instance.RenderLayers.EntityLayer;
            foreach (IEntity entity in thingsThatCastShadows)
            {
                if (!entity.CastsShadows) { continue; }
                // The squared distance avoids a square root; 500000 is about 707 units from the
                // world centre.
                if ((entity.Position - GameState.Instance.World.WorldCenter).LengthSquared() > 500000) { continue; }
                entity.DrawMask();
            }

            Engine.Instance.RenderScene(_maskSceneDefinition);
        }

        private void RenderNonPostProcessedLightGradients()
        {
            Engine.Instance.BeginScene();

            List<IEntity> lights = GameState.Instance.RenderLayers.NonPostProcessedLightLayer;
            foreach (IEntity entity in lights)
            {
                var light = (Light) entity;
                // Only lights without the shaft flag are drawn here, as plain gradient sprites.
                if (!light.DrawLightShaftsEffect)
                {
                    Engine.Instance.AddSpriteToScene(light.Position, light.Sprite);
                }
            }

            // Cleared to black before drawing, unlike the transparent clears of the other passes.
            Engine.Instance.RenderScene(_cheapLightsSceneDefinition);

        }
    }
}
