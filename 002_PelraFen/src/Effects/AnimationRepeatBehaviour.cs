/*
 * Chooses what Sprite.UpdateAnimation does on the last frame: bounce back, wrap to frame zero, or
 * stop.
 */
namespace PelraFen.Effects
{
    public enum AnimationRepeatBehaviour
    {
        Reverse = 0,
        Repeat = 1,
        Stop = 2
    }
}
