using System.Collections.Generic;
using PelraFen;
using PelraFen.Entities;
using PelraFen.Events;
using Nucleus.Config;
using Nucleus.Entities;
using Nucleus.Events;

namespace Nucleus.Weapons
{
	public class WeaponUpgradeDropManager
	{
		private readonly List<Weapon> _weapons; //  Contains Base type references to the varios weapons available to the ship.
		private int _lastDropTime;
		private WeaponUpgradeDropManagerSettings _settings;

		public WeaponUpgradeDropManager(List<Weapon> weapons)
		{
			_weapons = weapons;
			_settings = GameState.Instance.Settings.GetSettings<WeaponUpgradeDropManagerSettings>("WeaponUpgradeDropManager");
		}

		public void DropUpgrade(IEvent evt)
		{
				// Pick a random weapon.
				var weapon = _weapons[GlobalState.Random.Next(_weapons.Count)];
			var upgrade = Entity<WeaponUpgrade>.New();
				upgrade.Dead = false;
			upgrade.Initialise(weapon, ((WaveDestroyedEvent)evt).LastEntityPosition);
				var @event = EventBase<WeaponUpgradeDroppedEvent>.New();
				@event.Upgrade = upgrade;
				EventManager.RaiseEvent(@event);
		}

		// Configuration.
		private class WeaponUpgradeDropManagerSettings
		{
			// The time between weapon upgrade drops.
			public IntConfigVar TimeBetweenDrops;
			// The time between drops can vary randomly by this much either way, which makes drops unpredictable
			public IntConfigVar TimeBetweenDropsVariance;
		}
	}
}
