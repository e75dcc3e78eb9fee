/*
 * Makes a prokaryotic bacterium wander by rotating its Direction by a random angle each time
 * ChangeDirection is called.
 */
using System;
using PelraFen;
using Microsoft.Xna.Framework;
using Nucleus.Entities;

namespace Nucleus
{
	public class ProkaryoticSteeringBehaviour : ISteeringBehaviour
	{
		private readonly Prokaryotic _pro;
		private readonly float _variationPerUpdate;

		private float _currentAngle;

		public ProkaryoticSteeringBehaviour(Prokaryotic pro, float variationPerUpdate)
		{
			_pro = pro;
			_variationPerUpdate = variationPerUpdate;
		}

		public void ChangeDirection()
		{
			// The turn is uniform within plus or minus half the variation. With the 0.5 that
			// Prokaryotic passes in, that is -0.25 to 0.25 radians per call.
			var diff = (GlobalState.Random.NextDouble() * _variationPerUpdate) - (_variationPerUpdate / 2.0f);

			_currentAngle += (float)diff;
			if (_currentAngle > MathHelper.TwoPi)
			{
				_currentAngle -= MathHelper.TwoPi;
			}
			else if (_currentAngle < 0)
			{
				_currentAngle += MathHelper.TwoPi;
			}
			Matrix rotMat = Matrix.CreateRotationZ((float)diff);
			Vector2 dir = _pro.Direction;
			Vector2.Transform(ref dir, ref rotMat, out dir);
			_pro.Direction = dir;
			_pro.Direction.Normalize();
		}
	}
}
