/*
 * Turns one controller's state on each update into gameplay events. A left stick pushed past the
 * threshold becomes a move event, and a right stick past it becomes a firing direction, both with
 * Y negated. Held and released boost buttons raise paired start and stop events, and mine and
 * pause raise events when active. Nucleus beam firing is suppressed while the action is in that
 * controller's IgnoreActions set, and the entry is removed on release, so an ignored press stays
 * silent until the button is let go. The two Set methods clear and rebuild the keyboard or gamepad
 * bindings.
 */
using System.Collections.Generic;
using PelraFen.Events;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Nucleus.Events;

namespace Nucleus.Input
{
    public class GameplayInputMap:InputMap
    {
        /// <summary>
        /// A stick at or below this length counts as idle, for both movement and firing.
        /// </summary>
        private const float ShootThumbstickThreshold = 0.1f;

        public override void Update(IControllerAdapter controller)
        {
            var leftThumbStick = controller.GetVirtualThumbstickVector(ThumbStick.Left);
            var leftStickMagnitude = leftThumbStick.Length();
            if (leftStickMagnitude > ShootThumbstickThreshold)
            {
                // Stick Y is up-positive while screen Y is down-positive, so Y is negated. The
                // vector is not normalised, and its length is sent separately as InputLength.
                leftThumbStick.Y = -leftThumbStick.Y;

                var moveShipEvent = EventBase<MoveShipEvent>.New();
                moveShipEvent.Direction = leftThumbStick;
                moveShipEvent.InputLength = leftStickMagnitude;
                EventManager.RaiseEvent(moveShipEvent);
            }

            var rightThumbStick = controller.GetVirtualThumbstickVector(ThumbStick.Right);

            if (rightThumbStick.Length() > ShootThumbstickThreshold)
            {
                // The firing direction is normalised, so only the angle of the right stick
                // matters.
                rightThumbStick.Normalize();
                rightThumbStick.Y = -rightThumbStick.Y;
                var shootEvent = EventBase<ShipFiringEvent>.New();
                shootEvent.Direction = rightThumbStick;
                EventManager.RaiseEvent(shootEvent);
            }

            // Raised on every update while the button is held. The release branch below raises the
            // matching deactivation event.
            if (controller.IsActionHeld(InputAction.WeaponBoost))
            {
                EventManager.RaiseEvent(EventBase<WeaponBoostEvent>.New());
            }

            if (controller.WasActionReleased(InputAction.WeaponBoost))
            {
                EventManager.RaiseEvent(EventBase<WeaponBoostDeactivatedEvent>.New());
            }

            if (controller.IsActionHeld(InputAction.SpeedBoost))
            {
                EventManager.RaiseEvent(EventBase<SpeedBoostEvent>.New());
            }

            if (controller.WasActionReleased(InputAction.SpeedBoost))
            {
                EventManager.RaiseEvent(EventBase<SpeedBoostDeactivatedEvent>.New());
            }

            if (controller.IsActionActive(InputAction.DropMine))
            {
                EventManager.RaiseEvent(EventBase<DropMineEvent>.New());
            }

            if (controller.IsActionActive(InputAction.Pause))
            {
                EventManager.RaiseEvent(EventBase<GamePausedEvent>.New());
            }

            // A press that is listed in IgnoreActions for this controller raises no fire event
            // until it has been released.
            if (controller.IsActionHeld(InputAction.FireNucleusBeams) && 
                !(IgnoreActions[controller].Contains(InputAction.FireNucleusBeams)))
            {
                EventManager.RaiseEvent(EventBase<FireNucleusBeamsEvent>.New());
            }

            // A release always raises the stop event, even when the press was being ignored.
            if (controller.WasActionReleased(InputAction.FireNucleusBeams))
            {
                if (IgnoreActions[controller].Contains(InputAction.FireNucleusBeams))
                {
                    IgnoreActions[controller].Remove(InputAction.FireNucleusBeams);
                }
                EventManager.RaiseEvent(EventBase<StopFiringNucleusBeamsEvent>.New());
            }
        }

        public override void SetKeyboardInputMapping(KeyboardControllerAdapter controller)
        {
            // Existing bindings are cleared first, so only the actions listed below remain mapped.
            controller.ClearMappings();
            controller.AddMapping(InputAction.ActivatePowerUp, Keys.Space);
            controller.AddMapping(InputAction.WeaponBoost, Keys.C);
            controller.AddMapping(InputAction.Pause, Keys.P);
            controller.AddMapping(InputAction.SpeedBoost, Keys.B);
            controller.AddMapping(InputAction.DropMine, Keys.M);
            controller.AddMapping(InputAction.FireNucleusBeams, Keys.F);
        }

        public override void SetGamepadInputMapping(GamePadAdapter controller)
        {
            controller.ClearMappings();
            controller.AddMapping(InputAction.WeaponBoost, Buttons.RightTrigger);
            controller.AddMapping(InputAction.DropMine, Buttons.RightShoulder);
            controller.AddMapping(InputAction.Pause, Buttons.Start);
            controller.AddMapping(InputAction.SpeedBoost, Buttons.LeftTrigger);
            controller.AddMapping(InputAction.FireNucleusBeams, Buttons.A);
        }
    }
}
