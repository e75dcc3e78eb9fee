namespace Nucleus.Screens
{
    using Events;

    using Input;

    using NLog;

    using PelraFen;
    using PelraFen.Events;

    using Highscores2;

    using Debug = PelraFen.Debug;

    /// <summary>
    /// The screen class which manages the gameplay screen.
    /// </summary>
    public class GameplayScreen : Screen
    {
        /// <summary>
        /// The logger for this class.
        /// </summary>
        private static Logger _logger = Debug.Logging.GetLogger("GameplayScreen");

        /// <summary>
        /// The repository of game highscores.
        /// </summary>
        private readonly IScoreStorage _highScores;

        /// <summary>
        /// An object wrapping around the game.
        /// </summary>
        private readonly GameWorld _gameWorld;

        /// <summary>
        /// The manager of the player's score.
        /// </summary>
        private readonly ScoreManager _scoreManager;

        /// <summary>
        /// A screen that overlays the game when it is paused.
        /// </summary>
        private readonly PauseScreen _pauseScreen;

        /// <summary>
        /// Initializes a new instance of the <see cref="GameplayScreen"/> class.
        /// </summary>
        /// <param name="gameWorld">The game.</param>
        /// <param name="highScores">The highscores.</param>
        public GameplayScreen(GameWorld gameWorld, IScoreStorage highScores)
        {
            this._gameWorld = gameWorld;
            this._highScores = highScores;

            this._scoreManager = new ScoreManager();
            GameState.Instance.ScoreManager = this._scoreManager;

            this._pauseScreen = new PauseScreen(this._highScores);

            EventManager.Subscribe<GamePausedEvent>(this.ShowPauseScreen);
            EventManager.Subscribe<ResumeGameEvent>(this.ResumeGame);

            EventManager.Subscribe<GameOverEvent>(this.ProcessGameOverEvent);
            EventManager.Subscribe<GameCompletedEvent>(this.ProcessGameCompletedEvent);
            if (gameWorld.IsTutorial)
            {
                EventManager.Subscribe<TutorialFinishedEvent>(this.TutorialFinished);
            }

            this._gameWorld.Initialize();
        }

        /// <summary>
        /// Processes a game completed event.
        /// </summary>
        /// <param name="obj">The initiating event.</param>
        private void ProcessGameCompletedEvent(IEvent obj)
        {
            var allowed = this._gameWorld.GameCompleted();
            if (!allowed)
            {
                return;
            }

            var gameCompleted = new GameCompletedScreen();
            this.Manager.AttachScreen(gameCompleted);

            var highscore = new HighScoreScreen(this._highScores);
            this.Manager.AttachScreen(highscore);

            // Add the user's score to the highscore list.
            this._gameWorld.AddScoreToHighscoreTable();
        }

        /// <summary>
        /// Processes a game over event.
        /// </summary>
        /// <param name="obj">The initiating event.</param>
        private void ProcessGameOverEvent(IEvent obj)
        {
            var allowed = this._gameWorld.GameOver();
            if (!allowed)
            {
                return;
            }

            var gameOver = new GameOverScreen();
            this.Manager.AttachScreen(gameOver);

            var highscore = new HighScoreScreen(this._highScores);
            this.Manager.AttachScreen(highscore);

            // Add the user's score to the highscore list.
            this._gameWorld.AddScoreToHighscoreTable();
        }

        /// <summary>
        /// Invoked when a screen is paused.
        /// </summary>
        /// <param name="obj">The initiating event.</param>
        private void ShowPauseScreen(IEvent obj)
        {
            this._gameWorld.PauseGame();
            this.Manager.AttachScreen(this._pauseScreen);
        }

        /// <summary>
        /// Invoked when a paused game is resumed.
        /// </summary>
        /// <param name="obj">The initiating event.</param>
        private void ResumeGame(IEvent obj)
        {
            this._gameWorld.ResumeGame();
        }

        /// <summary>
        /// Invoked when the tutorial is completed.
        /// </summary>
        /// <param name="obj">The initiating event.</param>
        private void TutorialFinished(IEvent obj)
        {
            this.Manager.ClearScreens();
            this.Manager.AttachScreen(new MenuBackgroundScreen());
            this.Manager.AttachScreen(new MenuScreen(this._highScores));
        }

        /// <summary>
        /// Loads content for the screen.
        /// </summary>
        public override void LoadContent()
        {
            _logger.Info("Loading content for gameplay screen...");
            this._gameWorld.StartGame();
            this.Manager.InputManager.SetInputMap(new GameplayInputMap());
            this.Visible = true;
            this.IsLoaded = true;
        }

        /// <summary>
        /// Unloads content for the screen.
        /// </summary>
        public override void UnloadContent()
        {
            base.UnloadContent();
            this.Manager.ScreenUnloadedThisFrame = true;
            this.Manager.InputManager.PopInputMap();
            this._gameWorld.Shutdown();
            this.IsLoaded = false;
        }

        /// <summary>
        /// Updates the screen.
        /// </summary>
        public override void Update()
        {
            this._gameWorld.Update(GlobalState.Time);
        }
        
        /// <summary>
        /// Renders the screen.
        /// </summary>
        public override void Draw()
        {
            this._gameWorld.Draw(GlobalState.Time);
        }
    }
}
