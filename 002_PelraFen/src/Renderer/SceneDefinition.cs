/*
 * Holds per-scene drawing settings: a transform, whether to clear the screen and with what color,
 * and whether to draw into a render target identified by an integer handle.
 */
using Microsoft.Xna.Framework;

namespace PelraFen.Renderer {
    /// <summary>
    /// Basic transformation data, with clearing and render target settings.
    /// </summary>
    public struct SceneDefinition {
        public Matrix Transform;
        public int RenderTargetHandle;
        public bool UseRenderTarget;
        public Color ClearColor;
        public bool ClearScreen;

        public SceneDefinition(SceneDefinition sd) {
            Transform = sd.Transform;
            RenderTargetHandle = sd.RenderTargetHandle;
            UseRenderTarget = sd.UseRenderTarget;
            ClearColor = sd.ClearColor;
            ClearScreen = sd.ClearScreen;
        }

        /// <summary>
        /// Defaults to no render target (handle 0) and clearing to black.
        /// </summary>
        public SceneDefinition(Matrix transform) {
            Transform = transform;
            UseRenderTarget = false;
            RenderTargetHandle = 0;
            ClearScreen = true;
            ClearColor = Color.Black;
        }
    }
}
