using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Nucleus.Input
{
    /// <summary>
    ///     An input system for gamepad, Mouse and Keyboard, or a combination
    ///     Set it up once - then you can call constant code that checks for
    ///     certain inputs
    /// </summary>
    public interface IControllerAdapter
    {
        /// <summary>
        ///     Returns true if the given action is active from the last updated frame
        /// </summary>
        /// <param name="inputAction"></param>
        /// <returns></returns>
        bool IsActionActive(InputAction inputAction);

        /// <summary>
        ///     Returns true if the given action is currently happening
        /// </summary>
        /// <param name="inputAction"></param>
        /// <returns></returns>
        bool IsActionHeld(InputAction inputAction);

        Vector2 GetVirtualThumbstickVector(ThumbStick thumbStick);

        /// <summary>
        ///     Update your input states - call this at the start of your game's update function
        /// </summary>
        void Update();

        bool IsAnythingPressed();

        /// <summary>
        ///     Resets the input system so that there are no inputs assigned
        /// </summary>
        void ClearMappings();

        /// <summary>
        ///     Assigns an input to an action
        ///     Example: Mouse.LeftButton to Fire
        /// </summary>
        /// <param name="action"></param>
        /// <param name="input"></param>
        void AddMapping(InputAction action, object input);

        /// <summary>
        ///     Returns true if the given action has been released
        /// </summary>
        /// <param name="inputAction"></param>
        /// <returns></returns>
        bool WasActionReleased(InputAction inputAction);

        IEnumerable<InputAction> GetHeldActions();
    }
}
