/*
 * End-of-game screen that shows a centred congratulations title and the final score. LoadContent
 * loads two fonts, measures the text once to centre it, makes the screen visible, records the time
 * it became visible, and subscribes to PlayAgainEvent so the screen removes itself. Update eases a
 * clear alpha from 0 to 255 over two seconds, and Draw passes that alpha in the scene's clear
 * colour.
 */
using PelraFen;
using PelraFen.Events;
using PelraFen.Renderer;
using Microsoft.Xna.Framework;
using Nucleus.Events.Menus;

namespace Nucleus.Screens
{
    public class GameCompletedScreen : Screen
    {
        private const string CongratulationsText = "Congratulations";
        private int _congratulationsFont;
        private Vector2 _congratulationsStringPosition;
        private byte _clearColor;
        private int _becameVisibleTime;
        private Vector2 _scorePosition;
        private int _scoreFont;

        public override void LoadContent()
        {
            _congratulationsFont = Engine.Instance.CreateSpriteFontFromFile("fonts/neuropolitical_60");
            var fontSize = Engine.Instance.MeasureText(CongratulationsText, _congratulationsFont);
            // Centre x is half the screen minus half the text width; on a 1280-wide screen with
            // 400-wide text, x = 640 - 200 = 440.
            _congratulationsStringPosition = new Vector2(Engine.Instance.GetScreenWidth() / 2 - fontSize.X / 2, 80);

            _scoreFont = Engine.Instance.CreateSpriteFontFromFile("fonts/orbitron_60");
            // Measured with the same "n0" format that Draw uses, including thousands separators.
            var scoreSize = Engine.Instance.MeasureText(GameState.Instance.ScoreManager.Score.ToString("n0"), _scoreFont);
            _scorePosition = new Vector2(Engine.Instance.GetScreenWidth() / 2 - scoreSize.X / 2, 160);
            
            IsLoaded = true;
            Visible = true;
            _becameVisibleTime = (int)GlobalState.Time.TotalGameTime.TotalMilliseconds;

            EventManager.Subscribe<PlayAgainEvent>(RemoveScreen);
        }

        private void RemoveScreen(IEvent obj)
        {
            Manager.RemoveScreen(this);
        }

        public override void Update()
        {
            if (Visible)
            {
                // SmoothStep clamps its amount to 0..1, so alpha starts at 0, is 127 after 1 s and
                // stays 255 from 2 s on.
                _clearColor = (byte) MathHelper.SmoothStep(0, 255, (float) (GlobalState.Time.TotalGameTime.TotalMilliseconds - _becameVisibleTime) / 2000f);
            }
        }

        public override void Draw()
        {
            Engine.Instance.BeginScene();
            Engine.Instance.AddStringToScene(CongratulationsText, _congratulationsStringPosition, Color.White, _congratulationsFont);
            Engine.Instance.AddStringToScene(GameState.Instance.ScoreManager.Score.ToString("n0"), _scorePosition, Color.White, _scoreFont);
            // ClearScreen is false here, so the faded clear colour is passed along without a clear
            // being requested.
            Engine.Instance.RenderScene(new SceneDefinition
                                        {
                                            ClearScreen = false,
                                            ClearColor = new Color(0, 0, 0, (int)_clearColor),
                                            Transform = Matrix.Identity
                                        });
        }
    }
}
