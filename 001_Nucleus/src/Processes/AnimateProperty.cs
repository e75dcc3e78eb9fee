/*
 * A pooled process that animates a value through an IPropertyAnimator. Each update it interpolates
 * between the from and to values using the time since the process started, and it stops once the
 * animator's value equals the target.
 */
using System;
using PelraFen.Processes;

namespace Nucleus.Processes
{
	public class AnimateProperty<T> : ProcessBase<AnimateProperty<T>> where T : IEquatable<T>
	{
		private IPropertyAnimator<T> _animator;
		private T _from, _to;
		private int _duration;

		public static AnimateProperty<T> Create(IPropertyAnimator<T> animator, T from, T to, int duration)
		{
			var instance = New();
			instance._animator = animator;
			instance._from = from;
			instance._to = to;
			instance._duration = duration;
			return instance;
		}

		public override void Update(int time)
		{
			// Elapsed time is measured from StartTime, not as the absolute time.
			_animator.Value = _animator.Lerp(_from, _to, _duration, time - StartTime);
			// The process ends only on an exact match, so LerpFunc must return exactly to once
			// elapsed time reaches the duration.
			if(_animator.EqualsValue(_to))
				Alive = false;
		}
	}
}
