/*
 * Keeps an ordered list of game screens, wires each added screen to this manager and loads or
 * unloads its content once the manager is initialized. It is itself a pooled process, so Update
 * runs on the process tick, copies the current screens into a working list and updates each. Draw
 * walks the screens in the order they were added and skips hidden ones.
 */
using System.Collections.Generic;
using PelraFen.Processes;
using Microsoft.Xna.Framework;

namespace PelraFen.ScreenManagement
{
    public class ScreenManager : ProcessBase<ScreenManager>
    {
        private readonly List<GameScreen> _screens = new List<GameScreen>();
        private readonly List<GameScreen> _screensToUpdate = new List<GameScreen>();
        /// <summary>
        /// This flag is separate from the base class's private one: the parameterless Initialize
        /// sets only this one, while IsInitialized() reports the base flag set by Initialize(int).
        /// </summary>
        private bool _isInitialized;
        private bool _traceEnabled;

        public bool TraceEnabled
        {
            get { return _traceEnabled; }
            set { _traceEnabled = value; }
        }

        public void Initialize()
        {
            _isInitialized = true;
        }

        public override void Update(int elapsedTime)
        {
            // Update copies the list into a snapshot rather than working on _screens directly, and
            // updates the screens from it in the order they were added.
            _screensToUpdate.Clear();
            foreach (GameScreen screen in _screens) _screensToUpdate.Add(screen);

            while (_screensToUpdate.Count > 0)
            {
                GameScreen screen = _screensToUpdate[0];
                _screensToUpdate.RemoveAt(0);
                screen.Update(elapsedTime);
            }

            if (_traceEnabled)
                TraceScreens();
        }

        private void TraceScreens()
        {
            List<string> screenNames = new List<string>();
            foreach (GameScreen screen in _screens)
                screenNames.Add(screen.GetType().Name);
        }

        public void Draw(GameTime gameTime)
        {
            foreach (GameScreen screen in _screens)
            {
                // Hidden screens get no Draw call; every other state is drawn.
                if (screen.ScreenState == ScreenState.Hidden)
                    continue;

                screen.Draw(gameTime);
            }
        }

        public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer)
        {
            screen.ControllingPlayer = controllingPlayer;
            screen.ScreenManager = this;
            screen.IsExiting = false;

            // A screen added before Initialize() is listed without LoadContent being called.
            if (_isInitialized)
                screen.LoadContent();

            _screens.Add(screen);
        }

        public void RemoveScreen(GameScreen screen)
        {
            // A removed screen is also taken out of the snapshot, so it drops out of the current
            // pass.
            if (_isInitialized)
                screen.UnloadContent();

            _screens.Remove(screen);
            _screensToUpdate.Remove(screen);
        }

        public GameScreen[] GetScreens()
        {
            // Returns a copy, so callers cannot change the manager's list through it.
            return _screens.ToArray();
        }

        public void FadeBackBufferToBlack(float alpha)
        {
        }
    }
}
