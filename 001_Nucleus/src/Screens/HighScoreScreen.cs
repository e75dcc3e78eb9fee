namespace Nucleus.Screens
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using Nucleus.Events;
	using Nucleus.Events.Menus;

	using PelraFen;
	using PelraFen.Events;
	using PelraFen.Renderer;

	using Highscores2;

	using Microsoft.Xna.Framework;

	/// <summary>
	/// A screen to display the highscore table.
	/// </summary>
	public class HighScoreScreen: Screen
	{
		/// <summary>
		/// The repository of highscores.
		/// </summary>
		private readonly IScoreStorage _highScores;

		/// <summary>
		/// The screen position of the left-hand side of the highscore table.
		/// </summary>
		private int _highScoreTableLeftPosition;

		/// <summary>
		/// The screen position of the top of the highscore table.
		/// </summary>
		private int _highScoreTableTopPosition;

		/// <summary>
		/// The color with which to render secondary information (e.g. table headings, rank).
		/// </summary>
		private Color _scoreAncillaryInfoColor;

		/// <summary>
		/// The sprite to display for the play again prompt.
		/// </summary>
		private Sprite _playAgainSprite;

		/// <summary>
		/// The sprite to display for the return to menu prompt.
		/// </summary>
		private Sprite _returnToMenu;

		/// <summary>
		/// The game time at which this screen became visible.
		/// </summary>
		private int _becameVisibleTime;

		/// <summary>
		/// The font used to display scores.
		/// </summary>
		private int _scoreFont;

		/// <summary>
		/// The color with which to clear the screen.
		/// </summary>
		private byte _clearColor;

		/// <summary>
		/// A list of text strings to display (used for the high score table).
		/// </summary>
		private List<Text> _highScoreText = new List<Text>();

		/// <summary>
		/// The list of highscores.
		/// </summary>
		private List<Highscore> _scores;

		/// <summary>
		/// Initializes a new instance of the <see cref="HighScoreScreen"/> class.
		/// </summary>
		/// <param name="highScores">
		/// The repository of highscores.
		/// </param>
		public HighScoreScreen(IScoreStorage highScores)
		{
			this._highScores = highScores;
		}

		/// <summary>
		/// Loads any content for this screen.
		/// </summary>
		public override void LoadContent()
		{
			this._playAgainSprite = Engine.Instance.LoadContent<Sprite>("sprites/menus/playAgain");
			this._returnToMenu = Engine.Instance.LoadContent<Sprite>("sprites/menus/returnToMenu");
			this._scoreFont = Engine.Instance.CreateSpriteFontFromFile(@"fonts/Orbitron_14");
			this._highScoreTableLeftPosition = (Engine.Instance.GetScreenWidth() / 2) - 450;
			this._highScoreTableTopPosition = 260;
			this._scoreAncillaryInfoColor = new Color(239, 185, 75);

			this._scores = new List<Highscore>(this._highScores.QueryHighscores(null, null, null, null, 10));
			this._highScores.HighscoresChanged += this.HighscoresChanged;
			this.UpdateHighscoreScreenText();

			this.IsLoaded = true;
			this.Visible = true;

			EventManager.Subscribe<PlayAgainEvent>(this.PlayAgain);
			EventManager.Subscribe<ReturnToMenuEvent>(this.ReturnToMenu);
		}

		/// <summary>
		/// Unloads content used by this screen.
		/// </summary>
		public override void UnloadContent()
		{
			base.UnloadContent();
			EventManager.UnsubscribeAll(this);
			this._highScores.HighscoresChanged -= this.HighscoresChanged;
		}

		/// <summary>
		/// Updates the screen.
		/// </summary>
		public override void Update()
		{
			if (this.Visible)
			{
				this._clearColor = (byte)MathHelper.SmoothStep(
					0f,
					255f,
					(float)(GlobalState.Time.TotalGameTime.TotalMilliseconds - this._becameVisibleTime) / 2000f);
			}
		}

		/// <summary>
		/// Renders the screen.
		/// </summary>
		public override void Draw()
		{
			Engine.Instance.BeginScene();
			foreach (var text in this._highScoreText)
			{
				Engine.Instance.AddStringToScene(text.Str, text.Position, text.Color, this._scoreFont);
			}

			Engine.Instance.RenderScene(
				new SceneDefinition()
					{ 
						ClearScreen = false,
						ClearColor = new Color(0, 0, 0, (int)this._clearColor),
						Transform = Matrix.Identity
					});

			Engine.Instance.BeginScene();
			Engine.Instance.AddSpriteToScene(new Vector2(229, 574), this._playAgainSprite);
			Engine.Instance.AddSpriteToScene(new Vector2(807, 574), this._returnToMenu);
			Engine.Instance.RenderScene(new SceneDefinition() { Transform = GameState.Instance.Camera.Projection });
		}

		/// <summary>
		/// Callback triggered by a change to the highscore list.
		/// </summary>
		/// <param name="sender">
		/// The sender.
		/// </param>
		/// <param name="e">
		/// The arguments.
		/// </param>
		private void HighscoresChanged(object sender, EventArgs e)
		{
			this._scores = new List<Highscore>(this._highScores.QueryHighscores(null, null, null, null, 10));
			this.UpdateHighscoreScreenText();
		}

		/// <summary>
		/// Updates the text for the highscore screen.
		/// </summary>
		private void UpdateHighscoreScreenText()
		{
			this._highScoreText.Clear();
			this._highScoreText.Add(
				new Text()
				{
					Str = "Rank",
					Position = new Vector2
					{
						X = this._highScoreTableLeftPosition,
						Y = this._highScoreTableTopPosition - 20
					},
					Color = this._scoreAncillaryInfoColor
				});

			this._highScoreText.Add(
				new Text()
				{
					Str = "Gamertag",
					Position = new Vector2
					{
						X = this._highScoreTableLeftPosition + 70,
						Y = this._highScoreTableTopPosition - 20
					},
					Color = this._scoreAncillaryInfoColor
				});

			this._highScoreText.Add(
				new Text()
				{
					Str = "Score",
					Position = new Vector2
					{
						X = this._highScoreTableLeftPosition + 783,
						Y = this._highScoreTableTopPosition - 20
					},
					Color = this._scoreAncillaryInfoColor
				});

			this._highScoreText.Add(
				new Text()
				{
					Str = "Wave",
					Position = new Vector2
					{
						X = this._highScoreTableLeftPosition + 860,
						Y = this._highScoreTableTopPosition - 20
					},
					Color = this._scoreAncillaryInfoColor
				});

			for (var i = 0; i < this._scores.Count; i++)
			{
				this._highScoreText.Add(
					new Text()
					{
						Str = (i + 1).ToString(),
						Position = new Vector2
						{
							X = this._highScoreTableLeftPosition,
							Y = this._highScoreTableTopPosition + (i * 20)
						},
						Color = this._scoreAncillaryInfoColor
					});

				this._highScoreText.Add(
				new Text()
				{
					Str = this._scores[i].Gamertag,
					Position = new Vector2
					{
						X = this._highScoreTableLeftPosition + 70,
						Y = this._highScoreTableTopPosition + (i * 20)
					},
					Color = Color.White
				});

				var measure = Engine.Instance.MeasureText(this._scores[i].Score.ToString("n0"), this._scoreFont);
				this._highScoreText.Add(
				new Text()
				{
					Str = this._scores[i].Score.ToString("n0"),
					Position = new Vector2
					{
						X = this._highScoreTableLeftPosition + 650 + (200 - measure.X),
						Y = this._highScoreTableTopPosition + (i * 20)
					},
					Color = this._scoreAncillaryInfoColor
				});

				this._highScoreText.Add(
				new Text()
				{
					Str = this._scores[i].Statistic.ToString(),
					Position = new Vector2
					{
						X = this._highScoreTableLeftPosition + 860,
						Y = this._highScoreTableTopPosition + (i * 20)
					},
					Color = this._scoreAncillaryInfoColor
				});
			}
		}

		/// <summary>
		/// Returns the width of the widest entry in the scores table.
		/// </summary>
		/// <returns>
		/// The width of the widest entry.
		/// </returns>
		private int FindWidestScoreText()
		{
			var maxWidth = 0;
			foreach (var score in this._scores.Where(score => Engine.Instance.MeasureText(score.Score.ToString("n0"), this._scoreFont).X > maxWidth))
			{
				maxWidth = (int)Engine.Instance.MeasureText(score.Score.ToString("n0"), this._scoreFont).X;
			}

			return maxWidth;
		}

		/// <summary>
		/// Invoked when the screen becomes visible.
		/// </summary>
		public override void BecameVisible()
		{
			base.BecameVisible();
			this.Manager.InputManager.SetInputMap(new HighScoreScreenInputMap());
			this._becameVisibleTime = (int)GlobalState.Time.TotalGameTime.TotalMilliseconds;
		}

		/// <summary>
		/// Handles a <see cref="ReturnToMenuEvent"/> by returning to the main menu.
		/// </summary>
		/// <param name="evt">
		/// The initiating event.
		/// </param>
		private void ReturnToMenu(IEvent evt)
		{
			this.Manager.InputManager.PopInputMap();
			this.Manager.ClearScreens();
			this.Manager.AttachScreen(new MenuBackgroundScreen());
			this.Manager.AttachScreen(new MenuScreen(this._highScores));
		}

		/// <summary>
		/// Handles a <see cref="PlayAgainEvent"/> by resetting the game.
		/// </summary>
		/// <param name="evt">
		/// The initiating event.
		/// </param>
		private void PlayAgain(IEvent evt)
		{
			this.Manager.InputManager.PopInputMap();
			this.Manager.InputManager.InitialiseActiveInputMap();
			GC.Collect();
			EventManager.RaiseEvent(EventBase<ResetGameEvent>.New());
			this.Manager.RemoveScreen(this);
		}

		/// <summary>
		/// A simple data structure for text strings to display.
		/// </summary>
		private class Text
		{
			/// <summary>
			/// Gets or sets the position at which to display the string.
			/// </summary>
			public Vector2 Position { get; set; }

			/// <summary>
			/// Gets or sets the color with which to display the string.
			/// </summary>
			public Color Color { get; set; }

			/// <summary>
			/// Gets or sets the string to display.
			/// </summary>
			public string Str { get; set; }
		}
	}
}
