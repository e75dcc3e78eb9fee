/*
 * Runs one full-screen post-process pass. The input texture is bound to the material and a quad of
 * the given size is queued. The scene then renders either to the given target or, when the target
 * is null, with render targets turned off.
 */
using PelraFen;
using PelraFen.Effects;
using PelraFen.Renderer;
using Microsoft.Xna.Framework;

namespace Nucleus.FX
{
    public class FullScreenPostProcessHelper
    {
        public void Render(int inputTexture, int? renderTarget, Material material, SceneDefinition scene, int renderTargetWidth, int renderTargetHeight)
        {
            material.TextureHandle = inputTexture;

            Engine.Instance.BeginScene();

            Engine.Instance.AddFullScreenQuad(ref material, renderTargetWidth, renderTargetHeight, Color.White, 0);

            if (renderTarget == null)
            {
                scene.UseRenderTarget = false;
            }
            else
            {
                scene.RenderTargetHandle = renderTarget.Value;
            }

            Engine.Instance.RenderScene(scene);
        }
    }
}
