/*
 * Base for input maps that keeps, per controller, the actions held when it was initialised.
 * Derived classes supply the per-frame update and the keyboard and gamepad mappings.
 */
using System.Collections.Generic;
using System.Linq;

namespace Nucleus.Input
{
    public abstract class InputMap : IInputMap
    {
        protected Dictionary<IControllerAdapter, IList<InputAction>> IgnoreActions = new Dictionary<IControllerAdapter, IList<InputAction>>();

        public abstract void Update(IControllerAdapter controller);

        public abstract void SetKeyboardInputMapping(KeyboardControllerAdapter controller);

        public abstract void SetGamepadInputMapping(GamePadAdapter controller);

        public virtual void Initialise(IControllerAdapter controller)
        {
            if (!IgnoreActions.ContainsKey(controller))
            {
                IgnoreActions.Add(controller, new List<InputAction>());
            }

            // Replaces any earlier snapshot, so calling Initialise again records the actions held
            // at that moment.
            IgnoreActions[controller] = controller.GetHeldActions().ToList();
        }
    }
}
