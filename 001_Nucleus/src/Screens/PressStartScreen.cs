/*
 * Waits for Start or A on any of four gamepads, or Enter on the keyboard for player one, and needs
 * a signed-in profile before accepting that player. The accepted player becomes the active player
 * index and gets a keyboard or gamepad adapter. The press-start sprite then fades out over one
 * second, and the screen swaps itself for a MenuScreen.
 */
using PelraFen;
using PelraFen.Entities;
using PelraFen.Resources;
using Microsoft.Xna.Framework;
using PelraFen.Events;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Nucleus.Entities;
using Nucleus.Entities.Menus;
using Nucleus.Events;
using Nucleus.Processes;

namespace Nucleus.Screens
{
	public class PressStartScreen : Screen
	{
		private readonly Highscores2.IScoreStorage _highScores;
		private bool _transitioningOff;
		private double _transitionStartTime;
		private byte _alpha;
		private PressStartEntity _pressStartEntity;

		public PressStartScreen(Highscores2.IScoreStorage highScores)
		{
			_highScores = highScores;
		}

		public override void LoadContent()
		{
			_pressStartEntity = Entity<PressStartEntity>.New();
			// Centres the sprite horizontally on x = 2000.
			_pressStartEntity.Position = new Vector2(2000 - (_pressStartEntity.Width/2), 2290);

			GameState.Instance.Camera.Zoom = 0.65f;
			GameState.Instance.Camera.SetTranslation(Matrix.CreateTranslation(-1304.55f + Engine.Instance.GetScreenWidth() / 2, -1319.5f + Engine.Instance.GetScreenHeight() / 2, 0));

			IsLoaded = true;
			Visible = true;
		}

		public override void Update()
		{
			if (!_transitioningOff)
			{
				for (var p = PlayerIndex.One; p <= PlayerIndex.Four; ++p)
				{
					var buttons = GamePad.GetState(p).Buttons;
					var keyboard = p == PlayerIndex.One && Keyboard.GetState().IsKeyDown(Keys.Enter);
					// Pads are checked in order and the break stops at the first player accepted,
					// so the lower index wins when several press at once.
					if (keyboard || buttons.Start == ButtonState.Pressed || buttons.A == ButtonState.Pressed)
					{
						var gamer = Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[p];
						// A profile signed in to Live is accepted straight away. Otherwise the
						// sign-in guide is shown, and any profile then signed in on that index is
						// accepted.
						if (gamer != null && gamer.IsSignedInToLive)
						{
							GameContext.Current.ActivePlayerIndex = p;
							// The keyboard adapter is chosen whenever Enter triggered the press,
							// even if the pad was pressed too.
							Manager.InputManager.AttachController(keyboard ? (Input.IControllerAdapter)new Input.KeyboardControllerAdapter() : new Input.GamePadAdapter(p, GamePadDeadZone.Circular));
							_transitioningOff = true;
							_transitionStartTime = GlobalState.Time.TotalGameTime.TotalMilliseconds;
							break;
						}
						Microsoft.Xna.Framework.GamerServices.Guide.ShowSignIn(1, false);
						if (Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[p] != null)
						{
							GameContext.Current.ActivePlayerIndex = p;
							Manager.InputManager.AttachController(keyboard ? (Input.IControllerAdapter)new Input.KeyboardControllerAdapter() : new Input.GamePadAdapter(p, GamePadDeadZone.Circular));
							_transitioningOff = true;
							_transitionStartTime = GlobalState.Time.TotalGameTime.TotalMilliseconds;
							break;
						}
					}
				}
			}

			if (_transitioningOff)
			{
				// Alpha eases from 255 to 0 over 1000 ms, for example 127 at 500 ms. The screen
				// swaps once the truncated value reaches 0 near the end of the fade.
				_alpha = (byte)MathHelper.SmoothStep(255, 0, (float)((GlobalState.Time.TotalGameTime.TotalMilliseconds - _transitionStartTime) / 1000.0));
				_pressStartEntity.Sprite.Color = new Color(_alpha, _alpha, _alpha, _alpha);
				if (_alpha == 0)
				{
					Manager.RemoveScreen(this);
					Manager.AttachScreen(new MenuScreen(_highScores));
				}
			}
		}

		public override void Draw()
		{
		}
	}
}
