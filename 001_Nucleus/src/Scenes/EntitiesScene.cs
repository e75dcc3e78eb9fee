/*
 * Draws every entity in the entity render layer, then the weapon's effects when a weapon was
 * given, into its own screen-sized render target, which is cleared to transparent each time. The
 * game camera transform is copied into the scene definition after the draw calls and before
 * EndScene.
 */
using PelraFen;
using PelraFen.Renderer;
using Nucleus.Weapons;

namespace Nucleus.Scenes
{
    /// <summary>
    /// A scene that draws entities into a scene
    /// </summary>
    public class EntitiesScene : Scene
    {
        private readonly Weapon _weapon;

        public EntitiesScene(Weapon weapon)
        {
            _weapon = weapon;
            SceneDefinition = new SceneDefinition
                                  {
                                      ClearScreen = true,
                                      ClearColor = Microsoft.Xna.Framework.Color.Transparent,
                                      Transform = Microsoft.Xna.Framework.Matrix.Identity,
                                      UseRenderTarget = true,
                                      RenderTargetHandle = Engine.Instance.CreateRenderTarget(Engine.Instance.GetScreenWidth(), Engine.Instance.GetScreenHeight())
                                  };
        }

        public override void Draw()
        {
            BeginScene();

            var entities = GameState.Instance.RenderLayers.EntityLayer;
            // The count is read once, so entities added to the layer during drawing are not drawn
            // until the next Draw.
            var count = entities.Count;

            for (int index = 0; index < count; index++)
            {
                entities[index].Draw();
            }

            if (_weapon != null)
            {
                _weapon.DrawWeaponEffects();
            }

            SceneDefinition.Transform = GameState.Instance.Camera.Transform;

            EndScene();
        }
    }
}
