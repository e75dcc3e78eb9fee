/*
 * Maps controller actions to menu navigation events and raises at most one event per update.
 * Checks run in the order up, down, select, back, and the method returns after the first active
 * action. If up and down are both active, only the up event is raised. The keyboard and gamepad
 * setters clear existing bindings before adding the menu ones.
 */
using Microsoft.Xna.Framework.Input;
using PelraFen.Events;
using Nucleus.Events;
using Nucleus.Events.Menus;

namespace Nucleus.Input
{
    public class MenuSystemInputMap:InputMap
    {
        // ------------------------------------- inherited methods ----------------------------------

        public override void Update(IControllerAdapter controller)
        {
            if (controller.IsActionActive(InputAction.MenuUp))
            {
                EventManager.RaiseEvent(EventBase<MenuUpEvent>.New());
                return;
            }

            if (controller.IsActionActive(InputAction.MenuDown))
            {
                EventManager.RaiseEvent(EventBase<MenuDownEvent>.New());
                return;
            }

            if (controller.IsActionActive(InputAction.MenuSelect))
            {
                EventManager.RaiseEvent(EventBase<MenuSelectEvent>.New());
                return;
            }

            if (controller.IsActionActive(InputAction.MenuBack))
            {
                EventManager.RaiseEvent(EventBase<MenuBackEvent>.New());
                return;
            }
        }

        public override void SetKeyboardInputMapping(KeyboardControllerAdapter controller)
        {
            controller.ClearMappings();
            controller.AddMapping(InputAction.MenuUp, Keys.Up);
            controller.AddMapping(InputAction.MenuDown, Keys.Down);
            controller.AddMapping(InputAction.MenuSelect, Keys.Enter);
            // On the keyboard, back is bound to the browser back key.
            controller.AddMapping(InputAction.MenuBack, Keys.BrowserBack);
        }

        public override void SetGamepadInputMapping(GamePadAdapter controller)
        {
            controller.ClearMappings();
            controller.AddMapping(InputAction.MenuUp, Buttons.DPadUp);
            controller.AddMapping(InputAction.MenuDown, Buttons.DPadDown);
            // Up and down each get a second gamepad binding, so both the D-pad and the left stick
            // navigate.
            controller.AddMapping(InputAction.MenuUp, Buttons.LeftThumbstickUp);
            controller.AddMapping(InputAction.MenuDown, Buttons.LeftThumbstickDown);
            // Select and back sit on the A and B buttons.
            controller.AddMapping(InputAction.MenuSelect, Buttons.A);
            controller.AddMapping(InputAction.MenuBack, Buttons.B);
        }
    }
}
