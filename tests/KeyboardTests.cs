/*
 * Feeds keyboard states into a KeyboardControllerAdapter and a GameplayInputMap and records which
 * gameplay events the map raises. Listen clears EventManager's subscribers and registers
 * recorders, so each test sees only its own events. A frame is one keyboard Update followed by one
 * map Update, and the tests check that a pressed key fires once on its edge while a held key acts
 * every frame.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using Nucleus.Events;
using Nucleus.Input;
using PelraFen.Events;
using Xunit;

namespace Tests
{
    public class KeyboardTests
    {
        private static List<string> Listen()
        {
            // EventManager is shared static state, so without the reset, handlers from earlier
            // tests would run too.
            EventManager.Reset();
            var raised = new List<string>();
            EventManager.Subscribe<DropMineEvent>(e => raised.Add("mine"));
            EventManager.Subscribe<GamePausedEvent>(e => raised.Add("pause"));
            EventManager.Subscribe<WeaponBoostEvent>(e => raised.Add("boost"));
            EventManager.Subscribe<WeaponBoostDeactivatedEvent>(e => raised.Add("boost off"));
            return raised;
        }


        [Fact]
        public void EveryActionOfAMapFiresOnTheFrameItsKeyGoesDown()
        {
            var raised = Listen();
            var keyboard = new KeyboardControllerAdapter();
            var map = new GameplayInputMap();
            map.SetKeyboardInputMapping(keyboard);
            map.Initialise(keyboard);

            keyboard.Update(new KeyboardState(Keys.M, Keys.P));
            map.Update(keyboard);
            // Both keys going down in one frame raise both events, mine before pause.
            Assert.Equal(new[] { "mine", "pause" }, raised);

            // held: no second edge
            raised.Clear();
            keyboard.Update(new KeyboardState(Keys.M, Keys.P));
            map.Update(keyboard);
            Assert.Empty(raised);
        }

        [Fact]
        public void AHeldKeyActsEachFrameAndItsReleaseIsSeenOnce()
        {
            var raised = Listen();
            var keyboard = new KeyboardControllerAdapter();
            var map = new GameplayInputMap();
            map.SetKeyboardInputMapping(keyboard);
            map.Initialise(keyboard);

            keyboard.Update(new KeyboardState(Keys.C));
            map.Update(keyboard);
            keyboard.Update(new KeyboardState(Keys.C));
            map.Update(keyboard);
            // After two frames with C down, the adapter reports WeaponBoost as held.
            Assert.Equal(new[] { InputAction.WeaponBoost }, keyboard.GetHeldActions());
            keyboard.Update(new KeyboardState());
            map.Update(keyboard);
            keyboard.Update(new KeyboardState());
            map.Update(keyboard);

            // Boost is raised on each held frame and boost off once, on the first frame after
            // release; the second empty frame adds nothing.
            Assert.Equal(new[] { "boost", "boost", "boost off" }, raised);
        }
    }
}
