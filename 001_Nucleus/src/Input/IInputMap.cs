using Nucleus.Entities;
using Nucleus.Weapons;
using Microsoft.Xna.Framework.Input;

namespace Nucleus.Input
{
    /// <summary>
    ///     A map describing which keys the player has to press
    /// </summary>
    public interface IInputMap
    {
        /// <summary>
        ///     Sets up the input map
        /// </summary>
        /// <param name="controller"></param>
        void Initialise(IControllerAdapter controller);

        /// <summary>
        ///     Updates the input for this frame
        /// </summary>
        /// <param name="controller"></param>
        void Update(IControllerAdapter controller);

        /// <summary>
        ///     Initializes a keyboard specific input mapping.
        /// </summary>
        /// <param name="controller"></param>
        void SetKeyboardInputMapping(KeyboardControllerAdapter controller);

        /// <summary>
        ///     Initializes the controller input mapping for an XBox 360 controller.
        /// </summary>
        /// <param name="controller">The GamePadAdapter to be passed in, not <c>State</c>.</param>
        void SetGamepadInputMapping(GamePadAdapter controller);
    }
}
