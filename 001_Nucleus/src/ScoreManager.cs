/*
 * Keeps the score and a multiplier, updated by events it subscribes to in its constructor. While
 * playing, each shot bacteria adds its points times the multiplier and is counted against a budget
 * read from the global settings. When the budget goes negative the multiplier rises by one and the
 * overshoot is carried into the next budget. Losing the ship resets the multiplier and budget but
 * not the score.
 */
using System;
using System.Timers;
using PelraFen.Events;
using Nucleus.Events;
using Timer = System.Timers.Timer;

namespace Nucleus
{
	public class ScoreManager
	{
		private int _pointsToNextMultiplierIncrease;
		private readonly int _pointsBetweenMultiplierIncreases;

		public ScoreManager()
		{
			_pointsBetweenMultiplierIncreases = GameState.Instance.Settings.GetSettings<Config.GlobalSettings>("Global").PointsBetweenMultiplierIncreases.Value;
			_pointsToNextMultiplierIncrease = _pointsBetweenMultiplierIncreases;
			Multiplier = 1;
			EventManager.Subscribe<BacteriaShotEvent>(BacteriaShot);
			EventManager.Subscribe<ShipDestroyedEvent>(ShipDestroyed);
		}

	    public int Score { get; private set; }
		public int Multiplier { get; set; }

	    private void ShipDestroyed(IEvent obj)
		{
			_pointsToNextMultiplierIncrease = _pointsBetweenMultiplierIncreases;
			Multiplier = 1;
		}

		private void BacteriaShot(IEvent obj)
		{
			if (GameState.Instance.GameWorldState != GameWorldState.Playing)
				return; // don't score on menu screens

			var bacteria = ((BacteriaShotEvent) obj).Bacteria;

			// Uses the multiplier from before this shot, so a shot that raises it is still scored
			// at the old value.
			Score += bacteria.Points * Multiplier;

			_pointsToNextMultiplierIncrease -= bacteria.Points;
			if(_pointsToNextMultiplierIncrease >= 0)
				return;

			Multiplier += 1;
			// Carries the overshoot: budget 100, 10 left, a 30-point shot gives -20, so the
			// multiplier goes up and the next budget is 80.
			_pointsToNextMultiplierIncrease = _pointsBetweenMultiplierIncreases - _pointsToNextMultiplierIncrease*-1;
		}

		/// <summary>
		/// Leaves the multiplier budget as it was.
		/// </summary>
		public void Reset()
		{
			Score = 0;
			Multiplier = 1;
		}
	}
}
