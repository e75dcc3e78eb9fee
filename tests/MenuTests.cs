/*
 * Orders the test classes so the one shared game launches first and quits last, and drives its
 * menus with key presses. LaunchFirstQuitLast sorts collections by their place in OneGame.
 * MenuTests walk from the main menu to the credits, the playfield and the pause menu, and
 * QuitTests ends the game, so it has to sort last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Nucleus;
using Nucleus.Screens;
using PelraFen;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

// The one game of the run starts in the launch test and ends in the quit test.
[assembly: TestCollectionOrderer("Tests.LaunchFirstQuitLast", "Tests")]

namespace Tests
{
    /// <summary>
    /// Tests that make and dispose games of their own run before the one game of the run starts.
    /// </summary>
    public class LaunchFirstQuitLast : ITestCollectionOrderer
    {
        /// <summary>
        /// Classes not listed get index -1 and run before all of these, which keeps games they make
        /// and dispose apart from the shared one.
        /// </summary>
        private static readonly string[] OneGame = { nameof(LaunchTests), nameof(MenuTests), nameof(GameplayTests), nameof(TutorialAndBossTests), nameof(QuitTests) };

        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections)
        {
            // A collection is matched on the end of its display name after a dot, so LaunchTests
            // sorts as 0 and QuitTests as 4; OrderBy is stable, so unlisted collections keep their
            // order among themselves.
            return testCollections.OrderBy(c => Array.FindIndex(OneGame, name => c.DisplayName.EndsWith("." + name)));
        }
    }

    public class MenuTests
    {
        [Fact]
        public void EnterAtPressStartClaimsTheGameForTheKeyboardAndOpensTheMenu()
        {
            Play.ToMainMenu();

            // Enter from the keyboard makes PlayerIndex.One the active player.
            Assert.Equal(PlayerIndex.One, GameContext.Current.ActivePlayerIndex);
            Assert.Null(Play.Screen<PressStartScreen>());
        }

        [Fact]
        public void CreditsOpenFromTheMenuAndTheBackKeyReturns()
        {
            Play.ToMainMenu();
            // The menu opens on new game, and two steps down reach the credits.
            Play.Press(Keys.Down);
            Play.Press(Keys.Down);
            Play.Press(Keys.Enter);
            Play.Until(() => Play.Screen<CreditsScreen>() != null);
            Assert.Null(Play.Screen<MenuScreen>());

            // BrowserBack acts as the back key.
            Play.Press(Keys.BrowserBack);
            Play.Until(() => Play.Screen<MenuScreen>() != null);
            Assert.Null(Play.Screen<CreditsScreen>());
        }

        [Fact]
        public void NewGameAndTutorialReachThePlayfieldThroughTheLoadingScreen()
        {
            Play.ToMainMenu();
            Play.Press(Keys.Enter);
            Play.Until(() => Play.Screen<LoadingScreen>() != null);
            // Loading the playfield can take longer, so the wait limit is raised to 60.
            Play.Until(() => Play.Screen<GameplayScreen>() != null && Play.Screen<GameplayScreen>().IsLoaded, 60);
            Assert.False(GameState.Instance.IsTutorial);

            Play.ToMainMenu();
            Play.Press(Keys.Down);
            Play.Press(Keys.Enter);
            Play.Until(() => Play.Screen<LoadingScreen>() != null);
            // The tutorial entry, one step down, passes its flag to the loading screen.
            Assert.True(Play.Screen<LoadingScreen>().ShowTutorial);
            Play.Until(() => Play.Screen<GameplayScreen>() != null && Play.Screen<GameplayScreen>().IsLoaded, 60);
            Assert.True(GameState.Instance.IsTutorial);
        }

        [Fact]
        public void PauseResumesTheSameGameAndQuitLeavesForTheMenuWhereANewGamePlays()
        {
            Play.ToMainMenu();
            Play.Press(Keys.Enter);
            Play.Until(() => Play.Screen<GameplayScreen>() != null && Play.Screen<GameplayScreen>().IsLoaded, 60);
            var game = Play.Screen<GameplayScreen>();

            Play.Press(Keys.P);
            Play.Until(() => Play.Screen<PauseScreen>() != null && Play.Screen<PauseScreen>().IsLoaded);
            Play.Press(Keys.Enter);
            Assert.Null(Play.Screen<PauseScreen>());
            // Resuming keeps the very same gameplay screen object.
            Assert.Same(game, Play.Screen<GameplayScreen>());

            Play.Press(Keys.P);
            Play.Until(() => Play.Screen<PauseScreen>() != null && Play.Screen<PauseScreen>().IsLoaded);
            // The second pause entry quits to the menu.
            Play.Press(Keys.Down);
            Play.Press(Keys.Enter);
            Play.Until(() => Play.Screen<MenuScreen>() != null && Play.Screen<MenuScreen>().IsLoaded);
            Assert.Null(Play.Screen<GameplayScreen>());

            Play.Press(Keys.Enter);
            Play.Until(() => Play.Screen<GameplayScreen>() != null && Play.Screen<GameplayScreen>().IsLoaded, 60);
            var ship = GameState.Instance.PlayerInfo;
            var start = ship.Position;
            for (var i = 0; i < 20; i++)
                Play.Frame(Keys.D);
            // The fresh game takes D and moves the ship right.
            Assert.True(ship.Position.X > start.X + 10);
        }
    }

    public class QuitTests
    {
        [Fact]
        public void QuitOnTheMenuEndsTheGame()
        {
            Play.ToMainMenu();
            // One step up from the menu's first entry selects quit.
            Play.Press(Keys.Up);
            Play.Press(Keys.Enter);
            Assert.True(Play.Exited);
        }
    }
}
