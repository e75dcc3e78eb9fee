/*
 * Eases a value from b to f over d integer steps along a cubic ease-out curve.
 */
using System;

namespace PelraFen.Utility
{
    public static class Easing
    {
        /// <summary>
        /// A more generic way to determine rates of acceleration and deceleration
        /// </summary>
        public static float Ease(EasingType type, int t, float b, float f, int d)
        {
            switch (type)
            {
                case EasingType.EaseOutCubic:
                    // With b 0, f 10 and d 10: t 0 gives b, t 5 gives s -0.5 and a result of 8.75,
                    // and t 10 gives f.
                    var s = (float)t / (float)d - 1;
                    s = Math.Min(s, 1);
                    return (f - b) * (s * s * s + 1) + b;
                default:
                    throw new InvalidOperationException("Not a supported easing type.");
            }
        }
    }
}
