using System;

namespace Nucleus
{
    public interface IPropertyAnimator<T> : IPropertyAnimator where T : IEquatable<T>
    {
        Func<T, T, int, int, T> LerpFunc { get; set; }

        T Value { get; set; }

        bool EqualsValue(T value);

        /// <summary>
        ///     Performs a linear interpolation on the value of the given properties
        /// </summary>
        /// <param name="from">the value this property had when the animation started</param>
        /// <param name="to">the value this property will have when the animation completes</param>
        /// <param name="duration">the total duration of the animation</param>
        /// <param name="time">the current time - this is never larger than duration</param>
        T Lerp(T from, T to, int duration, int time);
    }
}
