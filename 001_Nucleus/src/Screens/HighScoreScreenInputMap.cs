namespace Nucleus.Screens
{
	using Nucleus.Events;
	using Nucleus.Events.Menus;
	using Nucleus.Input;

	using PelraFen.Events;

	using Microsoft.Xna.Framework.Input;

	/// <summary>
	/// An input map for responding to input events when the high score table is being displayed.
	/// </summary>
	public class HighScoreScreenInputMap : InputMap 
	{
		/// <summary>
		/// Checks for active input actions on the specified controller.
		/// </summary>
		/// <param name="controller">
		/// The controller to check.
		/// </param>
		public override void Update(IControllerAdapter controller)
		{
			if (controller.IsActionActive(InputAction.PlayAgain))
			{
				EventManager.RaiseEvent(EventBase<PlayAgainEvent>.New());
				return;
			}

			if (controller.IsActionActive(InputAction.ReturnToMenu))
			{
				EventManager.RaiseEvent(EventBase<ReturnToMenuEvent>.New());
			}
		}

		/// <summary>
		/// Set the keyboard input mapping to a given keyboard controller.
		/// </summary>
		/// <param name="controller">
		/// The controller.
		/// </param>
		public override void SetKeyboardInputMapping(KeyboardControllerAdapter controller)
		{
			controller.ClearMappings();

			controller.AddMapping(InputAction.PlayAgain, Keys.Enter);
			controller.AddMapping(InputAction.ReturnToMenu, Keys.BrowserBack);
		}

		/// <summary>
		/// Sets the gamepad input mapping to a given GamePad controller.
		/// </summary>
		/// <param name="controller">
		/// The controller.
		/// </param>
		public override void SetGamepadInputMapping(GamePadAdapter controller)
		{
			controller.ClearMappings();

			controller.AddMapping(InputAction.PlayAgain, Buttons.A);
			controller.AddMapping(InputAction.ReturnToMenu, Buttons.B);
		}
	}
}
