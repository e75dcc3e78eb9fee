/*
 * Stores one animated value together with the interpolation function that produces it. Instances
 * come from a static pool: Create takes one, and Release gives it back.
 */
using System;
using PelraFen.Resources;

namespace Nucleus
{
	public class PropertyAnimator<T> : IPropertyAnimator<T> where T : IEquatable<T>, new()
	{
		static Pool<PropertyAnimator<T>> _pool = new Pool<PropertyAnimator<T>>(() => new PropertyAnimator<T>());

		protected PropertyAnimator()
		{
		}

		public static PropertyAnimator<T> Create()
		{
			return _pool.New();
		}

		public void Release()
		{
			_pool.Release(this);
		}

		/// <summary>
		/// Arguments are from, to, duration and elapsed time, and it must be set before Lerp is
		/// called.
		/// </summary>
		public Func<T, T, int, int, T> LerpFunc { get; set; }

		public T Value { get; set; }

		public bool EqualsValue(T value)
		{
			// Uses T's own equality, which AnimateProperty relies on to detect that the animation
			// has finished.
			return Value.Equals(value);
		}

		public T Lerp(T from, T to, int duration, int time)
		{
			return LerpFunc.Invoke(from, to, duration, time);
		}
	}

	public interface IPropertyAnimator
	{

	}
}
