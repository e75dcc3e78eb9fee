/*
 * Eases a value from b to f over d integer steps along the curve of the easing type.
 */
using System;
using Microsoft.Xna.Framework;

namespace PelraFen.Utility
{
    public static class Easing
    {
        /// <summary>
        /// A more generic way to determine rates of acceleration and deceleration
        /// </summary>
        public static float Ease(EasingType type, int t, float b, float f, int d)
        {
            var p = Math.Min((float)t / (float)d, 1);
            switch (type)
            {
                case EasingType.EaseOutCubic:
                    // With b 0, f 10 and d 10: t 0 gives b, t 5 gives s -0.5 and a result of 8.75,
                    // and t 10 gives f.
                    var s = (float)t / (float)d - 1;
                    s = Math.Min(s, 0);
                    return (f - b) * (s * s * s + 1) + b;
                case EasingType.Linear:
                    return (f - b) * p + b;
                case EasingType.Quadratic:
                    return (f - b) * p * p + b;
                case EasingType.EaseInCubic:
                    return (f - b) * p * p * p + b;
                case EasingType.SineIn:
                    return (f - b) * (1 - (float)Math.Cos(p * MathHelper.PiOver2)) + b;
                case EasingType.QuintOut:
                    var q = p - 1;
                    return (f - b) * (q * q * q * q * q + 1) + b;
                default:
                    throw new InvalidOperationException("Not a supported easing type.");
            }
        }
    }
}
