/*
 * Four screen states; TransitionOn is 0, so it is the default value.
 */
namespace PelraFen.ScreenManagement
{
    public enum ScreenState
    {
        TransitionOn,
        Active,
        TransitionOff,
        Hidden
    }
}
