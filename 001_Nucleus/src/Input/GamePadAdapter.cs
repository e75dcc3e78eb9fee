using System.Collections.Generic;
using System.Linq;
using PelraFen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Nucleus.Input
{
    /// <summary>
    /// An implementation of IControllerAdapter for using and managing game pad input.
    /// </summary>
    public class GamePadAdapter : IControllerAdapter
    {
        /// <summary>
        /// Tests the trigger value against this to activate it.
        /// </summary>
        private const float Hysteresis = 0.3f;

        /// <summary>
        /// The mappings from input action to input enum.
        /// </summary>
        private Dictionary<InputAction, List<Buttons>> _inputMappings;

        /// <summary>
        /// The player index.
        /// </summary>
        private readonly PlayerIndex _playerIndex;

        /// <summary>
        /// The dead zone adjustment.
        /// </summary>
        private readonly GamePadDeadZone _deadZone;

        /// <summary>
        /// The game pad state.
        /// </summary>
        private GamePadState _gamePadState;

        /// <summary>
        /// The previous game pad state.
        /// </summary>
        private GamePadState _previousGamePadState;

        /// <summary>
        /// Initializes a new instance of the <see cref="GamePadAdapter"/> class.
        /// </summary>
        /// <param name="playerIndex">
        /// The player index.
        /// </param>
        /// <param name="deadZone">
        /// The dead zone.
        /// </param>
        public GamePadAdapter(PlayerIndex playerIndex, GamePadDeadZone deadZone)
        {
            _inputMappings = new Dictionary<InputAction, List<Buttons>>();
            _playerIndex = playerIndex;
            _deadZone = deadZone;
            _previousGamePadState = GamePad.GetState(_playerIndex);
            _gamePadState = GamePad.GetState(_playerIndex);
        }

        /// <summary>
        /// Determines whether [is action active] [the specified input action].
        /// </summary>
        /// <param name="inputAction">
        /// The input action.
        /// </param>
        /// <returns>
        ///   <c>true</c> if [is action active] [the specified input action]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsActionActive(InputAction inputAction)
        {
            List<Buttons> button = MapActionToInput(inputAction);
            for (int i = 0; i < button.Count; i++)
            {
                if (_gamePadState.IsButtonDown(button[i]) && !_previousGamePadState.IsButtonDown(button[i]))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Determines whether [is action held] [the specified input action].
        /// </summary>
        /// <param name="inputAction">
        /// The input action.
        /// </param>
        /// <returns>
        ///   <c>true</c> if [is action held] [the specified input action]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsActionHeld(InputAction inputAction)
        {
            List<Buttons> button = MapActionToInput(inputAction);
            for (int i = 0; i < button.Count; i++)
            {
                if (_gamePadState.IsButtonDown(button[i]))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Updates the state of the input.
        /// </summary>
        public void Update()
        {
            _previousGamePadState = _gamePadState;
            _gamePadState = GamePad.GetState(_playerIndex, _deadZone);
        }

        /// <summary>
        /// Determines whether this instance is an input active.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance is an input active; otherwise, <c>false</c>.
        /// </returns>
        public bool IsAnythingPressed()
        {
            if (System.Enum.GetValues(typeof(Buttons)).Cast<Buttons>().Any(button => _gamePadState.IsButtonDown(button) && _previousGamePadState.IsButtonUp(button)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Clears the mappings.
        /// </summary>
        public void ClearMappings()
        {
            _inputMappings.Clear();
        }

        /// <summary>
        /// Adds the mapping.
        /// </summary>
        /// <param name="action">
        /// The action.
        /// </param>
        /// <param name="input">
        /// The input.
        /// </param>
        public void AddMapping(InputAction action, object input)
        {
            if (_inputMappings.ContainsKey(action))
            {
                _inputMappings[action].Add((Buttons) input);
            }
            else
            {
                _inputMappings.Add(action, new List<Buttons>());
                _inputMappings[action].Add((Buttons) input);
            }
        }

        /// <summary>
        /// Determines if the action was released since the last update.
        /// </summary>
        /// <param name="inputAction">
        /// The input action.
        /// </param>
        /// <returns>
        /// Returns <c>true</c> if the action was released since the last update; otherwise,
        /// <c>false</c> .
        /// </returns>
        public bool WasActionReleased(InputAction inputAction)
        {
            List<Buttons> button = MapActionToInput(inputAction);
            for (int i = 0; i < button.Count; i++)
            {
                if (_previousGamePadState.IsButtonDown(button[i]))
                {
                    if (!GamePad.GetState(_playerIndex).IsButtonDown(button[i]))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the held actions.
        /// </summary>
        /// <returns>
        /// Returns an <see cref="IEnumerable{InputAction}" /> that represents all actions currently
        /// being held.
        /// </returns>
        public IEnumerable<InputAction> GetHeldActions()
        {
            foreach (var mapping in _inputMappings)
            {
                foreach (var button in mapping.Value)
                {
                    if (_gamePadState.IsButtonDown(button))
                    {
                        yield return mapping.Key;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the virtual thumbstick vector.
        /// </summary>
        /// <param name="thumbStick">
        /// The thumb stick.
        /// </param>
        /// <returns>
        /// Returns a <see cref="Vector2" /> that represents a direction indicated by 2-axis controls.
        /// </returns>
        public Vector2 GetVirtualThumbstickVector(ThumbStick thumbStick)
        {
            switch (thumbStick)
            {
                case ThumbStick.Left:
                    return _gamePadState.ThumbSticks.Left;
                default:
                    return _gamePadState.ThumbSticks.Right;
            }
        }

        /// <summary>
        /// Maps the action to input.
        /// </summary>
        /// <param name="action">
        /// The action.
        /// </param>
        /// <returns>
        /// Returns an enum for the given action from the input mappings.
        /// </returns>
        private List<Buttons> MapActionToInput(InputAction action)
        {
            return _inputMappings[action];
        }
    }
}
