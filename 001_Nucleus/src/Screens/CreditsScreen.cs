/*
 * Shows a static credits image over the camera projection and goes back to the main menu when a
 * MenuBackEvent arrives. LoadContent sets a menu input map and subscribes GoBack, and
 * UnloadContent undoes both. GoBack swaps this screen for a new MenuScreen and passes along the
 * same score storage.
 */
using Highscores2;
using PelraFen;
using PelraFen.Events;
using PelraFen.Renderer;
using Microsoft.Xna.Framework;
using Nucleus.Entities;
using Nucleus.Events;
using Nucleus.Input;
using Nucleus.Processes;


namespace Nucleus.Screens
{
    public class CreditsScreen : Screen 
    {
        private readonly IScoreStorage _highScores;
        private Sprite _overlay; 

        public CreditsScreen(IScoreStorage highScores)
        {
            _highScores = highScores;
        }

        public override void LoadContent()
        {
            _overlay = Engine.Instance.LoadContent<Sprite>("sprites/menus/creditsScreen");
            Manager.InputManager.SetInputMap(new MenuSystemInputMap());
            EventManager.Subscribe<MenuBackEvent>(GoBack);
            IsLoaded = true;
            Visible = true;
        }

        public override void UnloadContent()
        {
            base.UnloadContent();
            EventManager.UnsubscribeAll(this);
            // Pops the map set in LoadContent, so each load of this screen must be paired with one
            // unload.
            Manager.InputManager.PopInputMap();
        }

        private void GoBack(IEvent obj)
        {
            Manager.RemoveScreen(this);
            // Only this screen is removed, not the whole screen list, before the menu is attached
            // again.
            Manager.AttachScreen(new MenuScreen(_highScores));
        }

        /// <summary>
        /// Nothing animates here, so the screen just waits for the back event.
        /// </summary>
        public override void Update()
        { }

        public override void Draw()
        {
            Engine.Instance.BeginScene();
            Engine.Instance.AddSpriteToScene(Vector2.Zero, _overlay);
            Engine.Instance.RenderScene(new SceneDefinition { Transform = GameState.Instance.Camera.Projection });
        }
    }
}
