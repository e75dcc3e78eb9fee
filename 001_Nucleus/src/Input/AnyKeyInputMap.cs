/*
 * An input map with no action mappings that raises a new AnyKeyPressedEvent on each update where
 * the controller reports a fresh press.
 */
using PelraFen.Events;
using Nucleus.Input;

namespace Nucleus.Input
{
    public class AnyKeyInputMap : InputMap
    {
        public override void Update(IControllerAdapter controller)
        {
            if(controller.IsAnythingPressed())
            {
                var eventData = EventBase<Events.Menus.AnyKeyPressedEvent>.New();
                EventManager.RaiseEvent(eventData);
            }
        }

        /// <summary>
        /// Leaves the mappings untouched; only IsAnythingPressed matters here.
        /// </summary>
        public override void SetKeyboardInputMapping(KeyboardControllerAdapter controller)
        {
        }

        public override void SetGamepadInputMapping(GamePadAdapter controller)
        {
        }
    }
}
