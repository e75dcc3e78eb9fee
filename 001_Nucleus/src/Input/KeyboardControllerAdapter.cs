/*
 * Implements IControllerAdapter over the keyboard. It keeps the current and previous KeyboardState
 * and a dictionary from each InputAction to one key. Update must run once per frame before any
 * query, because the press and release checks compare the two snapshots. The virtual thumbsticks
 * ignore the mappings and read WASD for the left stick and the arrow keys for the right.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Nucleus.Input
{
    public class KeyboardControllerAdapter : IControllerAdapter
    {
        private KeyboardState _previousState;
        private KeyboardState _currentState;
        private Dictionary<InputAction, Keys> _inputMappings;

        public KeyboardControllerAdapter()
        {
            _inputMappings = new Dictionary<InputAction, Keys>();
        }

        public bool IsActionActive(InputAction inputAction)
        {
            Keys input = MapActionToInput(inputAction);
            // True only on the first frame of a press: the key is down now and was up in the
            // previous snapshot.
            return _currentState.IsKeyDown(input) && _previousState.IsKeyDown(input) == false;
        }

        public bool IsActionHeld(InputAction inputAction)
        {
            KeyboardState state = _currentState;
            Keys input = MapActionToInput(inputAction);
            return state.IsKeyDown(input);

        }

        public Microsoft.Xna.Framework.Vector2 GetVirtualThumbstickVector(ThumbStick thumbStick)
        {
            KeyboardState state = _currentState;
            // Opposite keys cancel and the vector is not normalised, so W+D gives (1, 1) with a
            // length of about 1.41; Y is positive for up.
            Vector2 push = new Vector2();
            if (thumbStick == ThumbStick.Left)
            {
                if (state.IsKeyDown(Keys.A)) { push.X -= 1; }
                if (state.IsKeyDown(Keys.D)) { push.X += 1; }
                if (state.IsKeyDown(Keys.W)) { push.Y += 1; }
                if (state.IsKeyDown(Keys.S)) { push.Y -= 1; }
            }
            else if(thumbStick == ThumbStick.Right)
            {
                if (state.IsKeyDown(Keys.Left)) { push.X -= 1; }
                if (state.IsKeyDown(Keys.Right)) { push.X += 1; }
                if (state.IsKeyDown(Keys.Up)) { push.Y += 1; }
                if (state.IsKeyDown(Keys.Down)) { push.Y -= 1; }
            }

            return push;
        }

        public void Update()
        {
            Update(Keyboard.GetState());
        }

        public void Update(KeyboardState state)
        {
            // The shift has to come before the overwrite; otherwise both snapshots would hold the
            // same state and no edge would ever be seen.
            _previousState = _currentState;
            _currentState = state;
        }

        public bool IsAnythingPressed()
        {
            // Only a key that is down now and was up last frame counts, so keys that are merely
            // held return false.
            if (_currentState.GetPressedKeys().Any(key => _previousState.IsKeyUp(key))) { return true; }
            
            return false;
        }

        public void ClearMappings()
        {
            _inputMappings.Clear();
        }

        public void AddMapping(InputAction action, object input)
        {
            // Dictionary.Add throws if an action is mapped twice, and the unboxing cast throws if
            // input is not a Keys; call ClearMappings before remapping.
            _inputMappings.Add(action, (Keys)input);
        }


        public bool WasActionReleased(InputAction inputAction)
        {
            Keys input = MapActionToInput(inputAction);
            return _previousState.IsKeyDown(input) && _currentState.IsKeyUp(input);
        }

        public IEnumerable<InputAction> GetHeldActions()
        {
            // Deferred LINQ query: it reads the current snapshot when it is enumerated, not when
            // the method is called.
            return _inputMappings.Where(mapping => _currentState.IsKeyDown(mapping.Value)).Select(mapping => mapping.Key);
        }

        private Keys MapActionToInput(InputAction inputAction)
        {
            // Throws KeyNotFoundException for an action that has no mapping.
            return _inputMappings[inputAction];
        }
    }
}
