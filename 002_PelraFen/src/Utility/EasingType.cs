/*
 * Six easing curve choices; EaseOutCubic is 0 and so the default.
 */
namespace PelraFen.Utility
{
    public enum EasingType
    {
        EaseOutCubic,
        Linear,
        Quadratic,
        EaseInCubic,
        SineIn,
        QuintOut,
    }
}
