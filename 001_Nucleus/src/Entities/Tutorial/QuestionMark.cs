/*
 * A tutorial marker that shows its help text while the player is within one sprite width of it. On
 * the frame the player comes into range it calls OnCollected, sets Collected, greys its sprite and
 * fades the text in; when the player moves out of range it fades the text out. Both fades are
 * reusable color processes built in Spawn, so TextSprite must be set before Spawn. Each fade
 * starts from the text's current color, so a fade that is interrupted halfway continues without a
 * jump.
 */
using System;
using PelraFen;
using PelraFen.Effects;
using PelraFen.Entities;
using PelraFen.Processes;
using Microsoft.Xna.Framework;
using Nucleus.Events.Menus;
using Nucleus.Processes;

namespace Nucleus.Entities.Tutorial
{
	public class QuestionMark : Entity<QuestionMark>
	{
		/// <summary>
		/// Edge flag: the enter and leave branches each fire once per crossing rather than every
		/// frame.
		/// </summary>
		private bool _playerInContactLastFrame;

		private InterpolateSpriteColor _showHelp;
		private InterpolateSpriteColor _hideHelp;

		public QuestionMark()
		{
			Sprite = Engine.Instance.LoadContent<Sprite>(@"sprites/tutorial/questionMark").Clone();
			MaskSprite = Sprite.Clone();
			MaskSprite.Material = Engine.Instance.LoadContent<Material>(@"materials/questionMarkMask");
			CastsShadows = true;
			_textContainerSprite = Engine.Instance.LoadContent<Sprite>(@"sprites/tutorial/textContainer").Clone();
			_textContainerSprite.Color = Color.Transparent;
			// The marker adds itself to the entity layer as soon as it is constructed.
			GameState.Instance.RenderLayers.EntityLayer.Add(this);
		}

		public Sprite TextSprite { get; set; }
		public Action<QuestionMark> OnCollected { get; set; }
		Vector2 _textPosition;
		readonly Sprite _textContainerSprite;

		public bool Collected { get; set; }

		public override void Spawn()
		{
			base.Spawn();
			_showHelp = InterpolateSpriteColor.Create(TextSprite, Color.Transparent, Color.White, 1000);
			// Kept with ReleaseOnRemoval off because the same two processes are attached again on
			// every crossing.
			_showHelp.ReleaseOnRemoval = false;

			_hideHelp = InterpolateSpriteColor.Create(TextSprite, Color.White, Color.Transparent, 1000);
			_hideHelp.ReleaseOnRemoval = false;

			// Places the text above the marker: half the marker height, half the container height,
			// plus a 20-unit gap.
			_textPosition = new Vector2(Position.X, Position.Y - Sprite.Height/2 - _textContainerSprite.Height/2 - 20);
		}

		public override void Update()
		{
			base.Update();
			var playerPosition = GameState.Instance.PlayerInfo.Position;
			var distance = Math.Abs((playerPosition - Position).Length());
			// At a distance of exactly one sprite width neither branch fires, so the state stays
			// as it was.
			if (distance < Sprite.Width && !_playerInContactLastFrame)
			{
				if (OnCollected != null)
				{
					OnCollected(this);
				}
				Collected = true;
				_playerInContactLastFrame = true;
				// The greyed color and Collected stay set after the player leaves.
				Sprite.Color = new Color(50, 50, 50, 50);

				// cancel any pending helpTextProceses
				if (_showHelp.Alive) _showHelp.Cancel();
				if (_hideHelp.Alive) _hideHelp.Cancel();

				_showHelp.From = TextSprite.Color;
				_showHelp.To = Color.White;

				ProcessManager.Attach(_showHelp);
			}
			else if (_playerInContactLastFrame && distance > Sprite.Width)
			{
				_playerInContactLastFrame = false;

				// cancel any pending helpTextProceses
				if (_showHelp.Alive) _showHelp.Cancel();
				if (_hideHelp.Alive) _hideHelp.Cancel();

				_hideHelp.From = TextSprite.Color;
				_hideHelp.To = Color.Transparent;
				ProcessManager.Attach(_hideHelp);
			}
		}

		public override void Draw()
		{
			base.Draw();

			// Drawn in order container, text, then marker.
			Engine.Instance.AddSpriteToScene(_textPosition, _textContainerSprite);
			Engine.Instance.AddSpriteToScene(_textPosition, TextSprite);
			Engine.Instance.AddSpriteToScene(Position, Sprite);
		}

		public override void DrawMask()
		{
			Engine.Instance.AddSpriteToScene(Position, MaskSprite);
		}
	}
}
