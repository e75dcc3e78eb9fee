/*
 * Render scene that draws the fluid simulator into its own screen-sized render target, cleared to
 * a fixed dark colour. Any input texture added to the scene is also handed to the water renderer.
 */
using PelraFen;
using PelraFen.Renderer;
using Microsoft.Xna.Framework;
using Nucleus.Entities;

namespace Nucleus.Scenes
{
    public class FluidSimulatorScene : Scene
    {
        private FluidSimulator _fluidSimulator;
        private WaterRenderer _waterRenderer;

        public FluidSimulatorScene(FluidSimulator fluidSimulator,
            WaterRenderer waterRenderer)
        {
            _fluidSimulator = fluidSimulator;

            _waterRenderer = waterRenderer;

            // The render target is created once from the screen size at construction and is not
            // resized later.
            SceneDefinition = new SceneDefinition
                              {
                                  ClearScreen = true,
                                  ClearColor = new Color(1, 26, 41, 255),
                                  Transform = Matrix.Identity,
                                  UseRenderTarget = true,
                                  RenderTargetHandle = Engine.Instance.CreateRenderTarget(Engine.Instance.GetScreenWidth(), Engine.Instance.GetScreenHeight())
                              };
        }

        public override void AddInputTexture(int inputTexture)
        {
            base.AddInputTexture(inputTexture);
            _waterRenderer.SetTexture(inputTexture);
        }

        public override void Draw()
        {
            // The simulator draws between BeginScene and EndScene so its output goes into this
            // scene.
            BeginScene();
            _fluidSimulator.Draw();
            EndScene();
        }
    }
}
