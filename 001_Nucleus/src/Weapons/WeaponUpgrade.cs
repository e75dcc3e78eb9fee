/*
 * A pick-up that upgrades the weapon it was created for. Initialise binds the weapon, places the
 * pick-up and tints its sprite. On any collision the filter lets through, it raises
 * WeaponUpgradeCollected, upgrades the weapon, and marks itself dead and releases itself.
 */
using System;
using PelraFen;
using PelraFen.Collision;
using PelraFen.Entities;
using Microsoft.Xna.Framework;

namespace Nucleus.Weapons
{
	public class WeaponUpgrade : Entity<WeaponUpgrade>
	{
		private Weapon _weapon;

		public WeaponUpgrade()
		{
			CollisionCircle = new BoundingCircle { Radius = 32 };
			CollisionFilter = new CollisionFilter
			{
				Category = CollisionFilters.WeaponUpgradeCategory,
				Mask = CollisionFilters.WeaponUpgradeMask
			};
			CausesDamageOnImpact = false;
			Sprite = Engine.Instance.LoadContent<Sprite>("Sprites\\WeaponUp");
		}

		public WeaponType UpgradeType { get; set; }

		/// <summary>
		/// Must be called before the pick-up can collide, because HandleCollision uses _weapon.
		/// </summary>
		public void Initialise(Weapon weapon, Vector2 position)
		{
			_weapon = weapon;
			Position =  position;
			Sprite.Color = _weapon.GetUpgradeTintColor();
		}

		public event EventHandler WeaponUpgradeCollected;

		public void OnWeaponUpgradeCollected(EventArgs e)
		{
			var handler = WeaponUpgradeCollected;
			if (handler != null) handler(this, e);
		}

		public override void HandleCollision(CollisionInfo collisionInfo)
		{
			// Handlers run before the upgrade is applied.
			OnWeaponUpgradeCollected(EventArgs.Empty);
			_weapon.Upgrade();
			Dead = true;
			Release();
		}

		public override void Draw()
		{
			Engine.Instance.AddSpriteToScene(Position, Sprite);
		}
	}
}
