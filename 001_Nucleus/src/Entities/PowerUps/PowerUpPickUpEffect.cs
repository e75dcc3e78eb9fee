/*
 * Grows a pickup sprite from scale 0 towards 4 at the screen centre while fading it from opaque to
 * transparent, then flags the entity dead. Spawn adds the entity to the UI render layer and
 * Deactivate removes it. Update derives scale and alpha from the time since the entity's
 * SpawnTime, and Draw puts the sprite at the fixed centre position.
 */
using System.Collections.Generic;
using PelraFen;
using PelraFen.Entities;
using PelraFen.Utility;
using Microsoft.Xna.Framework;

namespace Nucleus.Entities.PowerUps
{
	public class PowerUpPickUpEffect
	{
		/// <summary>
		/// Milliseconds, matched against the game-time milliseconds used in Update.
		/// </summary>
		private const int Lifetime = 2000;

		private readonly IEntity _entity;
		private readonly Vector2 _position;
		private readonly int _targetScale;

		public PowerUpPickUpEffect(IEntity entity)
		{
			_entity = entity;
			_entity.Scale = 0;
			// Computed once here, so later changes to the screen size do not move the effect.
			_position = new Vector2(Engine.Instance.GetScreenWidth() / 2, Engine.Instance.GetScreenHeight() / 2);
			_targetScale = 4;
			Color.FromNonPremultiplied(255, 255, 255, 255);
		}

		public void ResetInstance()
		{
			_entity.Scale = 0;
		}

		public void Spawn()
		{
			GameState.Instance.RenderLayers.UiLayer.Add(_entity);
		}

		public void Deactivate()
		{
			GameState.Instance.RenderLayers.UiLayer.Remove(_entity);
		}

		public void Update()
		{
			var timeSinceSpawn = (int) (GlobalState.Time.TotalGameTime.TotalMilliseconds - _entity.SpawnTime);
			_entity.Scale = Easing.Ease(EasingType.EaseInCubic, timeSinceSpawn, 0, _targetScale, Lifetime);
			// Uses the same curve and elapsed time as the scale, so the sprite fades out at the
			// same pace it grows.
			byte alpha = (byte)(Easing.Ease(EasingType.EaseInCubic, timeSinceSpawn, 255, 0, Lifetime));
			_entity.Sprite.Color = Color.FromNonPremultiplied(255, 255, 255, alpha);

			// Death is decided by the eased scale reaching the target, not by comparing elapsed
			// time with Lifetime.
			if(_entity.Scale >= _targetScale)
				_entity.Dead = true;
		}

		public void Draw()
		{
			Engine.Instance.AddSpriteToScene(_position, _entity.Sprite);
		}
	}
}
