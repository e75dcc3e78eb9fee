/*
 * The game class. It sets up a 1280x720 back buffer with a fixed 30 updates per second and starts
 * loading high scores. Initialize then starts logging and adds the debug component, sets up the
 * engine, particle manager and input, and creates the screen manager. LoadContent shows the splash
 * screen first. Each update runs only while the window is active: it publishes the game time, then
 * runs events, processes and screens in that order. Draw clears to black and lets the screen
 * manager draw.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Nucleus.Input;
using Nucleus.Screens;
using Highscores2;

namespace Nucleus
{
    public class NucleusGame : Game
    {
        private readonly GraphicsDeviceManager _graphics;
        private ScreenManager _screenManager;
        private KeyboardState _previousKeyState;
        private readonly PelraFen.FrameRate _frameRate;
        private HighScores _highScores;

        public NucleusGame()
        {
            _graphics = new GraphicsDeviceManager(this)
            {
                PreferredBackBufferWidth = 1280,
                PreferredBackBufferHeight = 720,
                // XNA fell back when no multisampled format existed; MonoGame's GL device fails to start instead.
                PreferMultiSampling = false,
                SynchronizeWithVerticalRetrace = true
            };
            IsFixedTimeStep = true;
            // 10,000,000 ticks per second divided by 30 is about 333,333 ticks, or roughly 33.3 ms
            // per update.
            TargetElapsedTime = System.TimeSpan.FromTicks((int)System.Math.Round(10000000f / 30));

            _frameRate = new PelraFen.FrameRate();
            _graphics.PreparingDeviceSettings += PreparingDeviceSettings;

            _highScores = new HighScores(this);
            _highScores.StartLoading();

            _highScores.KeepTopNHighScores(10);
            
            Content.RootDirectory = "Content";
        }

        private static void PreparingDeviceSettings(object sender, PreparingDeviceSettingsEventArgs e)
        {
        }

        protected override void Initialize()
        {
            PelraFen.Debug.Logging.Initialise();
            var debugMgr = new PelraFen.Debug.DebugManager(this);
            Components.Add(debugMgr);

            Logger.Info("Initialising engine...");
            PelraFen.Engine.Initialise(GraphicsDevice, Content, new PelraFen.Renderer.RenderCommandQueue());
            Logger.Info("Initialised");

            PelraFen.GameContext.Current.ParticleSystemManager = new PelraFen.Particles.ParticleSystemsManager();

            var inputManager = new InputManager();
            // Input runs as a process, so ProcessManager.Update drives it each frame before the
            // screens update.
            PelraFen.Processes.ProcessManager.Attach(inputManager);
            _screenManager = new ScreenManager(this, _highScores) { InputManager = inputManager };

            // Must run after the screen manager exists, because Game.Initialize calls LoadContent,
            // which attaches the splash screen to it.
            base.Initialize();
        }

        protected override void LoadContent()
        {
            _screenManager.AttachScreen(new SplashScreen(_highScores));
        }

        protected override void UnloadContent() {}
        
        protected override void Update(GameTime gameTime)
        {
            if (IsActive)
            {
                // Set before anything else in the frame, since particles, entities and screens
                // read GlobalState.Time rather than a passed GameTime.
                PelraFen.GlobalState.Time = gameTime;
                _frameRate.Update(gameTime);

                UpdateFrame(gameTime);
            }

            base.Update(gameTime);
        }

        private void UpdateFrame(GameTime gameTime)
        {
            PelraFen.Events.EventManager.Update();
            // Processes receive the total elapsed milliseconds, truncated to an int.
            PelraFen.Processes.ProcessManager.Update((int)gameTime.TotalGameTime.TotalMilliseconds);

            _screenManager.Update();
        }

        protected override void Draw(GameTime gameTime)
        {
            // This clears the screen to black which is a bit wasteful because the background is being filled by the petri dish texture.
            GraphicsDevice.Clear(Color.Black);

            PelraFen.Debug.ParticleSystemsDebugger.Reset();

            _screenManager.Draw();

            // Counted once per draw, separately from updates, so the counter measures rendered
            // frames.
            _frameRate.FrameCounter++;
            base.Draw(gameTime);
        }

        /// <summary>
        /// Static logger named for this class, used by Initialize.
        /// </summary>
        private static readonly NLog.Logger Logger = PelraFen.Debug.Logging.GetLogger("NucleusGame");
    }
}
