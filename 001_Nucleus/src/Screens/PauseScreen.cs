/*
 * A pause overlay with a two-item menu, drawn over the game frame without clearing it. LoadContent
 * installs a menu input map, and both Resume and Quit pop it again. Resume removes this screen and
 * raises ResumeGameEvent, while Quit clears every screen and attaches the menu background and main
 * menu screens, passing on the high score storage.
 */
using Highscores2;
using PelraFen;
using PelraFen.Events;
using Microsoft.Xna.Framework;
using Nucleus.Events;

namespace Nucleus.Screens
{
	public class PauseScreen : Screen
	{
		private readonly IScoreStorage _highScores;
		private Sprite _overlay;
		private Menu _menu;

		public PauseScreen(IScoreStorage highScores)
		{
			_highScores = highScores;
		}

		public override void LoadContent()
		{
			_overlay = Engine.Instance.LoadContent<Sprite>("sprites/Menus/Overlay").Clone();
			// Depth 0 for the overlay sprite that darkens the paused game.
			_overlay.Depth = 0;
			_menu = new Menu();
			_menu.AddMenuItem("sprites/menus/resume", 130, 244, ResumeGame);
			_menu.AddMenuItem("sprites/menus/quit", 130, 304, Quit);
			_menu.Initialise();
			// Both menu actions pop this map, so each exit path undoes it.
			Manager.InputManager.SetInputMap(new Input.MenuSystemInputMap());
			Visible = true;
			IsLoaded = true;
		}

		public override void UnloadContent()
		{
			base.UnloadContent();
			_menu.Destroy();
		}

		private void Quit()
		{
			Manager.InputManager.PopInputMap();
			Manager.ClearScreens();
			Manager.AttachScreen(new MenuBackgroundScreen());
			Manager.AttachScreen(new MenuScreen(_highScores));
		}

		private void ResumeGame()
		{
			// Handlers are unbound before the screen is removed, so the menu cannot call back into
			// a closed screen.
			_menu.UnbindSelectedActionHandlers();
			Manager.InputManager.PopInputMap();
			Manager.RemoveScreen(this);
			IsLoaded = false;
			Visible = false;

			// Raised only after this screen has been removed and hidden.
			EventManager.RaiseEvent(EventBase<ResumeGameEvent>.New());
		}

		public override void Update()
		{
		}

		public override void Draw()
		{
			Engine.Instance.BeginScene();
			Engine.Instance.AddSpriteToScene(Vector2.Zero, _overlay);
			_menu.Draw();
			// ClearScreen is off so the paused game stays visible under the overlay.
			Engine.Instance.RenderScene(new PelraFen.Renderer.SceneDefinition
				{
					ClearScreen = false, 
					Transform = GameState.Instance.Camera.Projection
				});
		}
	}
}
