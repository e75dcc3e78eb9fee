/*
 * Abstract base for render passes: a subclass fills SceneDefinition and implements Draw, queuing
 * work between BeginScene and EndScene. Input texture handles are stored as they are added.
 */
using System.Collections.Generic;
using PelraFen;
using PelraFen.Renderer;

namespace Nucleus.Scenes
{
    public abstract class Scene
    {
        protected SceneDefinition SceneDefinition;
        private readonly Engine _engine;
        private List<int> _inputTextures;

        protected Scene()
        {
            _engine = Engine.Instance;
            _inputTextures = new List<int>();
        }

        /// <summary>
        /// Null when the scene draws without a render target; SceneDefinition must be assigned
        /// before this is read.
        /// </summary>
        public int? OutputTargetHandle
        {
            get
            {
                if (SceneDefinition.UseRenderTarget)
                {
                    return SceneDefinition.RenderTargetHandle;
                }
                return null;
            }
        }

        public virtual void AddInputTexture(int inputTexture)
        {
            _inputTextures.Add(inputTexture);
        }

        protected void EndScene()
        {
            _engine.RenderScene(SceneDefinition);
        }

        protected void BeginScene()
        {
            _engine.BeginScene();
        }
        
        public abstract void Draw();
    }
}
