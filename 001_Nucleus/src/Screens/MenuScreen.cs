/*
 * Runs the main menu. On load, the camera pans toward (-1300, -1750) and zooms from 0.65 to 1.1
 * over 2000 ms, and then a full-screen black quad fades out over 1000 ms. The four menu items lead
 * to the loading screen with or without the tutorial, to the credits, or to exit. _screenFadeColor
 * is shared by the fade-in and fade-out processes and is drawn as the top layer. Starting a game
 * fades back to black over 500 ms and only then clears every screen and attaches a LoadingScreen.
 */
using Highscores2;
using PelraFen;
using PelraFen.Effects;
using PelraFen.Events;
using PelraFen.Processes;
using PelraFen.Renderer;
using Microsoft.Xna.Framework;
using Nucleus.Entities;
using Nucleus.Events;
using Nucleus.Input;
using Nucleus.Processes;


namespace Nucleus.Screens
{
    public class MenuScreen : Screen
    {
        private readonly IScoreStorage _highScores;
        private Sprite _overlay;
        private Menu _menu;
        /// <summary>
        /// Starts fully black, so the menu is hidden until the zoom finishes and the fade-in runs.
        /// </summary>
        private AnimatableValue<Color> _screenFadeColor;
        private bool _zooming;
        /// <summary>
        /// Game time in milliseconds when the menu loaded, used as time zero for the zoom curve.
        /// </summary>
        private double _loadedTime;
        /// <summary>
        /// Set by the chosen menu action and read in GotoLoadingScreen only after the fade has
        /// finished.
        /// </summary>
        private bool _showTutorial;

        public MenuScreen(IScoreStorage highScores)
        {
            _highScores = highScores;
        }

        public override void LoadContent()
        {
            new GameMedia().Load();
            _overlay = Engine.Instance.LoadContent<Sprite>("sprites/Menus/Overlay").Clone(true);
            _menu = new Menu();
            // Items sit at x 130, and each row is 60 units below the one before, starting at 244.
            // Each action is the callback for its item.
            _menu.AddMenuItem("sprites/menus/newGame", 130, 244, TransitionToLoadingScreen);
            _menu.AddMenuItem("sprites/menus/tutorial", 130, 304, TransitionToLoadingScreenTutorial);
            _menu.AddMenuItem("sprites/menus/credits", 130, 364, GotoCreditsScreen);
            _menu.AddMenuItem("sprites/menus/quit", 130, 424, GotoQuitScreen);
            _menu.Initialise();

            _screenFadeColor = new AnimatableValue<Color>(Color.Black);

            // The 2000 ms pan matches the 2000 ms zoom in Update, so both end together.
            var mainMenuMoveToStartProcess = PanCameraProcess.Create(GameState.Instance.Camera, new Vector2(-1300, -1750), 2000);
            ProcessManager.Attach(mainMenuMoveToStartProcess);

            Manager.InputManager.SetInputMap(new MenuSystemInputMap());

            _loadedTime = GlobalState.Time.TotalGameTime.TotalMilliseconds;
            
            Visible = true;
            IsLoaded = true;
            _zooming = true;
        }

        public override void UnloadContent()
        {
            base.UnloadContent();
            _menu.Destroy();
            Manager.InputManager.PopInputMap();
        }

        private void TransitionToLoadingScreenTutorial()
        {
            _showTutorial = true;
            Manager.InputManager.PopInputMap();
            StartScreenFadeOutProcess();
        }

        private void TransitionToLoadingScreen()
        {
            _showTutorial = false;
            Manager.InputManager.PopInputMap();
            StartScreenFadeOutProcess();
        }

        private void StartScreenFadeOutProcess()
        {
            var fadeProcess = InterpolateExColor.Create(_screenFadeColor, Color.Transparent, Color.Black, 500);
            // Chaining with Then delays the screen change until the 500 ms fade to black has
            // completed.
            fadeProcess.Then(CallBack.Create(GotoLoadingScreen));
            ProcessManager.Attach(fadeProcess);
        }

        private void GotoLoadingScreen()
        {
            // Every screen is cleared, this one included, before the loading screen is attached.
            Manager.ClearScreens();
            Manager.AttachScreen(new LoadingScreen(_highScores) { ShowTutorial = _showTutorial });
        }

        private void GotoCreditsScreen()
        {
            Manager.RemoveScreen(this);
            Manager.AttachScreen(new CreditsScreen(_highScores));
        }

        private void GotoQuitScreen()
        {
            Manager.Exit();
        }

        public override void Update()
        {
            if (_zooming)
            {
                // SmoothStep clamps its amount to 0..1. At 1000 ms elapsed the amount is 0.5,
                // which eases to 0.5, so the zoom is 0.875. From 2000 ms on, the amount is 1 and
                // the zoom holds at 1.1.
                GameState.Instance.Camera.Zoom = MathHelper.SmoothStep(0.65f, 1.1f,
                (float)((GlobalState.Time.TotalGameTime.TotalMilliseconds - _loadedTime) / 2000.0));

                // Reaching the end value ends the zoom, so the fade-in process is attached only
                // once.
                if (GameState.Instance.Camera.Zoom == 1.1f)
                {
                    _zooming = false;
                    ProcessManager.Attach(InterpolateExColor.Create(_screenFadeColor, Color.Black, Color.Transparent, 1000));
                }
            }
        }

        public override void Draw()
        {
            Engine.Instance.BeginScene();
            Engine.Instance.AddSpriteToScene(Vector2.Zero, _overlay);
            Engine.Instance.RenderScene(new SceneDefinition { Transform = GameState.Instance.Camera.Projection });

            // The menu and the fade quad render with ClearScreen false, so they layer on top of
            // the overlay drawn first.
            Engine.Instance.BeginScene();
            _menu.Draw();
            Engine.Instance.RenderScene(new SceneDefinition { ClearScreen = false, Transform = GameState.Instance.Camera.Projection });

            Engine.Instance.BeginScene();
            var blackMat = StandardMaterials.BlackMaterial;
            // Drawn last, so its colour covers the overlay and the menu.
            Engine.Instance.AddFullScreenQuad(ref blackMat, _screenFadeColor.Value);
            Engine.Instance.RenderScene(new SceneDefinition { ClearScreen = false, Transform = GameState.Instance.Camera.Projection });
        }
    }
}
