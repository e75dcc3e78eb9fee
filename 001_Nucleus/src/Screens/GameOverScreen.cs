/*
 * Shows a centred "Game Over" title that fades from transparent to white over 500 ms through an
 * attached interpolation process. Meanwhile the alpha of a black clear colour eases from 0 to 255
 * over two seconds, counted from when the screen loaded. A PlayAgainEvent subscription removes the
 * screen. LoadContent has to run before Update or Draw, which rely on the font, colour and start
 * time it sets.
 */
using System;
using PelraFen;
using PelraFen.Events;
using PelraFen.Processes;
using PelraFen.Renderer;
using PelraFen.Resources;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Nucleus.Entities;
using Nucleus.Events;
using Nucleus.Events.Menus;
using Nucleus.Processes;

namespace Nucleus.Screens
{
	public struct ScoreRecord
	{
		public string Gamertag { get; set; }
		public int Score { get; set; }
		public int WaveReached { get; set; }
	}

	public class GameOverScreen : Screen
	{
		private const string GameOverString = "Game Over";
		private AnimatableValue<Color> _fontFadeColor;
		private Vector2 _gameOverStringPosition;
		private int _becameVisibleTime;
		private int _gameOverFont;
		private byte _clearColor;

		public override void LoadContent()
		{
			_gameOverFont = Engine.Instance.CreateSpriteFontFromFile("fonts/neuropolitical_60");
			var size = Engine.Instance.MeasureText(GameOverString, _gameOverFont);

			// Centres the text horizontally: for a 1280-pixel screen and 400-pixel text, x = 640 -
			// 200 = 440.
			_gameOverStringPosition = new Vector2((Engine.Instance.GetScreenWidth() / 2) - size.X / 2,
				103f);
			_fontFadeColor = new AnimatableValue<Color>(Color.Transparent);

			var process = InterpolateExColor.Create(_fontFadeColor, Color.Transparent, Color.White, 500);
			ProcessManager.Attach(process);

			EventManager.Subscribe<PlayAgainEvent>(RemoveScreen);
			_becameVisibleTime = (int)GlobalState.Time.TotalGameTime.TotalMilliseconds;

			IsLoaded = true;
			Visible = true;
		}

		private void RemoveScreen(IEvent obj)
		{
			Manager.RemoveScreen(this);
		}

		public override void Update()
		{
			if (Visible)
			{
				// SmoothStep clamps its amount to 0..1, so after 2000 ms the alpha holds at 255.
				// At 1000 ms it is 127.5, truncated to 127.
				_clearColor =
					(byte)
						MathHelper.SmoothStep(0, 255,
							(float) (GlobalState.Time.TotalGameTime.TotalMilliseconds - _becameVisibleTime)/2000);
			}
		}

		public override void Draw()
		{
			Engine.Instance.BeginScene();
			Engine.Instance.AddStringToScene(GameOverString, _gameOverStringPosition, _fontFadeColor.Value, _gameOverFont);

			Engine.Instance.RenderScene(new SceneDefinition
			{
				ClearScreen = false,
				ClearColor = new Color(0, 0, 0, (int)_clearColor),
				Transform = Matrix.Identity
			});
		}
	}
}
