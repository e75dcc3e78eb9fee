/*
 * A scene that renders into its own screen-sized render target, cleared to a dark blue each time
 * it begins. It first draws the petri dish background with the camera transform. Then it draws
 * every entity in the emerging entity layer and sets the scene transform to the camera's before
 * ending the scene.
 */
using PelraFen;
using PelraFen.Effects;
using PelraFen.Entities;
using PelraFen.Renderer;
using Microsoft.Xna.Framework;
using Nucleus.Entities;

namespace Nucleus.Scenes
{
    public class PetriDishBackgroundScene : Scene
    {
        private readonly PetriDishBackground _petriDishBackground;

        public PetriDishBackgroundScene(PetriDishBackground petriDishBackground)
        {
            _petriDishBackground = petriDishBackground;

            SceneDefinition = new SceneDefinition
                                  {
                                      ClearScreen = true,
                                      ClearColor = new Color(1, 26, 41, 255),
                                      UseRenderTarget = true,
                                      RenderTargetHandle =
                                          Engine.Instance.CreateRenderTarget(Engine.Instance.GetScreenWidth(),
                                                                             Engine.Instance.GetScreenHeight())
                                  };
        }

        public override void Draw()
        {
            BeginScene();

            // The background is given the camera transform directly, rather than relying on
            // SceneDefinition.Transform.
            _petriDishBackground.Draw(GameState.Instance.Camera.Transform);

            foreach (IEntity entity in GameState.Instance.RenderLayers.EmergingEntityLayer)
                entity.Draw();

            // The transform is assigned after the draw calls and just before EndScene.
            SceneDefinition.Transform = GameState.Instance.Camera.Transform;
            EndScene();
        }
    }
}
