/*
 * Shows the splash logo while a full-screen fade plays, then replaces itself with the menu
 * screens. LoadContent sets up the fade, installs an any-key input map and subscribes to key
 * presses, and a key press cuts the fade short. When the fade ends, GotoMenuScreen undoes that
 * setup and attaches the menu background and press-start screens.
 */
using System;
using PelraFen;
using PelraFen.Events;
using PelraFen.Renderer;
using Microsoft.Xna.Framework;
using Nucleus.Events.Menus;
using Nucleus.FX;
using Nucleus.Input;

namespace Nucleus.Screens
{
	public class SplashScreen : Screen
	{
		/// <summary>
		/// Kept only so that it can be handed to PressStartScreen.
		/// </summary>
		private readonly Highscores2.IScoreStorage _highScores;

		private FadeInFadeOutFullscreenEffect _fadeEffect;
		private Sprite _logo;

		public SplashScreen(Highscores2.IScoreStorage highScores)
		{
			_highScores = highScores;
		}

		public override void LoadContent()
		{
			_logo = Engine.Instance.LoadContent<Sprite>("sprites/screens/splash");

			// GotoMenuScreen runs when the fade finishes, whether it runs its full length or is
			// cut short.
			_fadeEffect = new FadeInFadeOutFullscreenEffect(GotoMenuScreen);
			Manager.InputManager.SetInputMap(new AnyKeyInputMap());
			EventManager.Subscribe<AnyKeyPressedEvent>(KeyPressedEvent);

			Visible = true;
			IsLoaded = true;
		}

		public override void Update()
		{
		}

		public override void Draw()
		{
			Engine.Instance.BeginScene();

			// Tinting the logo with the fade colour is what makes it fade in and out.
			_logo.Color = _fadeEffect.ScreenFadeColor.Value;
			Engine.Instance.AddSpriteToScene(Vector2.Zero, _logo);

			Engine.Instance.RenderScene(new SceneDefinition
				{
					ClearColor = Color.Black,
					ClearScreen = true,
					Transform = Matrix.CreateOrthographicOffCenter(0, 1280, 720, 0, 0, 1)
				});
		}

		void KeyPressedEvent(IEvent obj)
		{
			_fadeEffect.ShortCircuit();
		}

		// Action method to run after fade in / out
		void GotoMenuScreen()
		{
			// Cleanup mirrors LoadContent: the subscriptions are dropped and the input map it
			// installed is popped before the next screens are attached.
			EventManager.UnsubscribeAll(this);
			Manager.InputManager.PopInputMap();
			Manager.RemoveScreen(this);
			Manager.AttachScreen(new MenuBackgroundScreen());
			Manager.AttachScreen(new PressStartScreen(_highScores));
		}
	}
}
