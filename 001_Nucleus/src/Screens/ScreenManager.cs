using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Highscores2;
using Nucleus.Input;
using PelraFen;

namespace Nucleus.Screens
{
    public class ScreenManager
    {
        readonly Game _game;
        private readonly IScoreStorage _highScores;
        readonly List<IScreen> _screens;

        /// <summary>
        /// Screens to update.
        /// </summary>
        private readonly List<IScreen> _screensToUpdate;
        KeyboardState _keyboardState;
        KeyboardState _previousKeyboardState;

        bool _editing;

        /// <summary>
        /// Initializes a new instance of the <see cref="ScreenManager"/> class.
        /// </summary>
        /// <param name="game">Game component</param>
        public ScreenManager(Game game, IScoreStorage highScores)
        {
            this._game = game;
            _highScores = highScores;
            this._screens = new List<IScreen>();
            _screensToUpdate = new List<IScreen>();
        }

        public InputManager InputManager { get; set; }

        /// <summary>
        /// Marks the screen as to discard this frame. 
        /// This is used by the IScreen.Unload event. Using this flag
        /// will mean that there's one wasted frame after each unload.
        /// </summary>
        /// <value>True if you want the screen to discard this frame; false otherwise.</value>
        public bool ScreenUnloadedThisFrame { get; set; }

        /// <summary>
        /// Gets or sets the screens.
        /// </summary>
        /// <value>The screens.</value>
        public List<IScreen> Screens
        {
            get { return _screens; }
        }

        public KeyboardState KeyboardState
        {
            get { return _keyboardState; }
            set { _keyboardState = value; }
        }

        /// <summary>
        /// Attachs the screen.
        /// </summary>
        /// <param name="screen">The screen.</param>
        public void AttachScreen(IScreen screen)
        {
            screen.Manager = this;
            this.Screens.Add(screen);
        }

        /// <summary>
        /// Removes the screen.
        /// </summary>
        /// <param name="screen">The screen.</param>
        public void RemoveScreen(IScreen screen)
        {
            screen.UnloadContent();
            this.Screens.Remove(screen);
        }

        /// <summary>
        /// Clears the screens.
        /// </summary>
        public void ClearScreens()
        {
            foreach (var screen in this.Screens)
                screen.UnloadContent();

            this.Screens.Clear();
        }

        /// <summary>
        /// Determines whether the specified key was pressed.
        /// </summary>
        /// <param name="key">The key.</param>
        public bool WasKeyPressed(Keys key)
        {
            if (KeyboardState.IsKeyDown(key) && !_previousKeyboardState.IsKeyDown(key))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Updates this instance.
        /// </summary>
        public void Update()
        {
            _previousKeyboardState = KeyboardState;
            KeyboardState = Keyboard.GetState();

            _screensToUpdate.Clear();
            _screensToUpdate.AddRange(_screens);

            for (int i = _screensToUpdate.Count, j = 0; j < i; j++)
            {
                var screen = _screensToUpdate[j];

                if (!screen.IsLoaded)
                    screen.LoadContent();

                screen.Update();

                if (screen.Visible && !screen.VisibleLastFrame)
                {
                    screen.VisibleLastFrame = true;
                    screen.BecameVisible();
                }
            }
        }

        /// <summary>
        /// Draws this instance.
        /// </summary>
        public void Draw()
        {
            if (ScreenUnloadedThisFrame)
            {
                ScreenUnloadedThisFrame = false;
                return;
            }
                

            Engine.Instance.BeginFrame(GlobalState.Time);

            for (int i = this.Screens.Count, j = 0; j < i; j++)
            {
                if (this.Screens[j].Visible)
                    this.Screens[j].Draw();
            }

            Engine.Instance.EndFrame();
        }

        private void CheckEditorControls()
        {
            if (WasKeyPressed(Keys.E))
            {
                if (_editing)
                {
                    _editing = false;
                }
                else
                {
                    _editing = true;
                    InputManager.PopInputMap();
                    ClearScreens();
                    AttachScreen(new EditorScreen());
                }
            }
        }

        /// <summary>
        /// Exit's the <see cref="Game" />.
        /// </summary>
        public void Exit()
        {
            _game.Exit();
        }
    }
}
