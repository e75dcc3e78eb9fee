/*
 * Counts frames per second from a FrameCounter the caller increments each frame.
 */
using System;
using Microsoft.Xna.Framework;

namespace PelraFen
{
	public class FrameRate
	{
		#region Fields

		TimeSpan _elapsedTime = TimeSpan.Zero;
		TimeSpan OneSecond = TimeSpan.FromSeconds(1);
		int _frameRate;

		#endregion

		#region Properties

		public int FPS
		{
			get { return _frameRate; }
		}

		public int FrameCounter { get; set; }

		#endregion

		#region Public Methods

		public void Update(GameTime elapsedTime)
		{
			_elapsedTime += elapsedTime.ElapsedGameTime;

			if (_elapsedTime > OneSecond)
			{
				// Subtracting rather than zeroing keeps the overshoot, e.g. 1.02 s leaves 0.02 s
				// toward the next second.
				_elapsedTime -= OneSecond;
				_frameRate = FrameCounter;
				FrameCounter = 0;
			}
		}

		#endregion
	}
}
