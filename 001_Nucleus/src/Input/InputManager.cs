/*
 * Routes controller input through a stack of input maps. Controllers are attached once; each
 * Update polls every controller and hands it to the map on top of the stack, if there is one.
 * SetInputMap initialises the new map for every controller, pushes it and gives it keyboard or
 * gamepad bindings; PopInputMap removes the top map and reapplies the bindings of the one beneath,
 * so the earlier map comes back when a pushed one is removed.
 */
using System.Collections.Generic;
using PelraFen.Debug;
using PelraFen.Processes;
using Microsoft.Xna.Framework.Input;
using NLog;

namespace Nucleus.Input
{
    public class InputManager : ProcessBase<Nucleus.Input.InputManager>
    {
        private readonly Logger _log = Logging.GetLogger("InputManager");
        private readonly List<IControllerAdapter> _controllers = new List<IControllerAdapter>();
        private readonly Stack<IInputMap> _inputMappings = new Stack<IInputMap>();
        
        public void AttachController(IControllerAdapter controller)
        {
            _controllers.Add(controller);
        }
        
        public override void Update(int time)
        {
            foreach (var controller in _controllers)
            {
                controller.Update();
                // With an empty stack controllers are still polled, but their input goes nowhere.
                if (_inputMappings.Count > 0)
                {
                    _inputMappings.Peek().Update(controller);
                }
            }
        }

        public void SetInputMap(IInputMap inputMap)
        {
            foreach (var controller in _controllers)
            {
                inputMap.Initialise(controller);
            }
            
            _inputMappings.Push(inputMap);
            SetMapOnControllers(inputMap);
        }

        private void SetMapOnControllers(IInputMap inputMap)
        {
            foreach (var controller in _controllers)
            {
                // Adapters of any other type get no bindings but are still initialised below.
                if (controller is KeyboardControllerAdapter)
                {
                    inputMap.SetKeyboardInputMapping((KeyboardControllerAdapter)controller);
                }
                else if (controller is GamePadAdapter)
                {
                    inputMap.SetGamepadInputMapping((GamePadAdapter)controller);
                }

                // For both callers the top of the stack is inputMap itself, since it was just
                // pushed or peeked.
                _inputMappings.Peek().Initialise(controller);
            }
        }

        public void PopInputMap()
        {
            if (_inputMappings.Count == 0)
            {
                _log.Warn("Tried to pop an input mapping, but there were none in the stack.");
                return;
            }

            _inputMappings.Pop();

            // Popping the last map leaves the controllers' bindings as they were.
            if (_inputMappings.Count == 0)
            {
                return;
            }

            SetMapOnControllers(_inputMappings.Peek());            
        }

        /// <summary>
        /// Stack.Peek throws InvalidOperationException if no map has been pushed.
        /// </summary>
        public void InitialiseActiveInputMap()
        {
            foreach (var controller in _controllers)
            {
                _inputMappings.Peek().Initialise(controller);
            }
        }
    }
}
