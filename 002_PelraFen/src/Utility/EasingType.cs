namespace PelraFen.Utility
{
    public enum EasingType
    {
        EaseOutCubic,
    }
}
