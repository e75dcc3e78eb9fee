/*
 * Screen that shows "Really quit?" in white on black. LoadContent measures the text once to centre
 * it horizontally, and Draw renders it using the camera projection.
 */
using PelraFen;
using PelraFen.Renderer;
using Microsoft.Xna.Framework;

namespace Nucleus.Screens
{
    public class QuitScreen : Screen
    {
        private string _quitMessage = "Really quit?";

        private Vector2 _position;


        private int _spriteFontHandle;


        public override void LoadContent()
        {
            _spriteFontHandle = Engine.Instance.CreateSpriteFontFromFile("fonts/Neuropolitical_60");
            Vector2 dimensions = Engine.Instance.MeasureText(_quitMessage, _spriteFontHandle);
            // Centred on X; for example, a 1280-wide screen and 400-wide text give X = 440. The
            // text's top edge sits at half the screen height, so it is not centred vertically.
            _position = new Vector2(Engine.Instance.GetScreenWidth() / 2 - dimensions.X / 2,
                Engine.Instance.GetScreenHeight() / 2);
            Visible = true;
            IsLoaded = true;
        }

        public override void Update()
        {
        }

        public override void Draw()
        {
            Engine.Instance.BeginScene();
            Engine.Instance.AddStringToScene(_quitMessage, _position, Color.White, _spriteFontHandle);
            // A new definition on every frame, with no render target set, cleared to black.
            Engine.Instance.RenderScene(new SceneDefinition()
            {
                ClearScreen = true,
                ClearColor = Color.Black,
                Transform = GameState.Instance.Camera.Projection
            });
        }
    }
}
