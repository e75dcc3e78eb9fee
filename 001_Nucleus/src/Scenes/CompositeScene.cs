/*
 * Compositing scene that draws each registered material as a full-screen quad, in the order they
 * were added, into its own screen-sized render target. The target is cleared to black on each
 * Draw. OutputTargetHandle exposes the result to other scenes.
 */
using System.Collections.Generic;
using PelraFen;
using PelraFen.Effects;
using PelraFen.Renderer;
using Microsoft.Xna.Framework;

namespace Nucleus.Scenes
{
    public class CompositeScene : Scene
    {
        private List<KeyValuePair<Material, uint>> _scenes = new List<KeyValuePair<Material, uint>>();

        public CompositeScene()
        {
            SceneDefinition = new SceneDefinition
            {
                ClearScreen = true,
                ClearColor = Color.Black,
                Transform = Matrix.Identity,
                UseRenderTarget = true,
                RenderTargetHandle = Engine.Instance.CreateRenderTarget(Engine.Instance.GetScreenWidth(), Engine.Instance.GetScreenHeight())
            };
        }

        /// <summary>
        /// Duplicates are allowed; the depth is passed to the engine with that material's quad.
        /// </summary>
        public void AddSceneTexture(Material material, uint depth)
        {
            _scenes.Add(new KeyValuePair<Material, uint>(material, depth));
        }

        public override void Draw()
        {
            // Quads are queued between BeginScene and EndScene, and EndScene renders them with
            // this scene's definition.
            BeginScene();
            foreach (var scene in _scenes)
            {
                Material material = scene.Key;
                Engine.Instance.AddFullScreenQuad(ref material, scene.Value);
            }
            EndScene();
        }
    }
}
