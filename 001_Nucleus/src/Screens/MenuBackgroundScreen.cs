/*
 * Menu background screen that creates a MenuWorld on load, forwards every Update and Draw to it,
 * and shuts it down when unloaded.
 */
using Microsoft.Xna.Framework;

namespace Nucleus.Screens
{
    public class MenuBackgroundScreen : Screen
    {
        private MenuWorld _menuWorld;

        public override void LoadContent()
        {
            _menuWorld = new MenuWorld();
            Visible = true;
            IsLoaded = true;
        }

        public override void UnloadContent()
        {
            base.UnloadContent();
            _menuWorld.Shutdown();
        }

        public override void Update()
        {
            _menuWorld.Update();
        }

        public override void Draw()
        {
            _menuWorld.Draw();
        }
    }
}
