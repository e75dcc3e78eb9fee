/*
 * A decaying push applied to an entity: each Update its velocity grows by acceleration times
 * elapsed time and moves the entity along Direction, then both acceleration and velocity are
 * multiplied by Damping, e.g. 0.9 turns velocity 1 into 0.9, then 0.81.
 */
using Microsoft.Xna.Framework;

namespace PelraFen.Physics
{
#pragma warning disable 660,661
	public struct Force
	{
		#region Static Methods

		public static bool operator ==(Force a, Force b)
		{
			// Equality compares all four fields with exact float comparison.
			return a.Acceleration == b.Acceleration && a.Damping == b.Damping && a.Direction == b.Direction &&
				   a.Velocity == b.Velocity;
		}

		public static bool operator !=(Force a, Force b)
		{
			return a.Acceleration != b.Acceleration || a.Damping != b.Damping || a.Direction != b.Direction ||
				   a.Velocity != b.Velocity;
		}

		#endregion

		#region Fields

		public float Acceleration;
		public float Velocity;
		public Vector2 Direction;
		public float Damping;

		#endregion

		#region Static Fields

		public static Force Zero = new Force
			{
				Acceleration = 0f,
				Damping = 0f,
				Direction = Vector2.Zero,
				Velocity = 0f
			};

		#endregion
	}
#pragma warning restore
}
