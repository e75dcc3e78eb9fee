/*
 * Drives the shared NucleusGame through Play on the graphics thread, end to end. The four tests
 * cover the tutorial, the three-node boss of the last wave, the growth of the wave-eight blob
 * colony, and engine tables over repeated new games. Each test starts a new game from whatever
 * screen the previous one left, and ToMainMenu handles that. Subscriptions made on EventManager
 * stay registered after a test ends.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Nucleus;
using Nucleus.Entities;
using Nucleus.Entities.Tutorial;
using Nucleus.Events;
using Nucleus.Screens;
using PelraFen;
using PelraFen.Collision;
using PelraFen.Events;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test plays on the graphics thread, as GameplayTests do.
    /// </summary>
    public class TutorialAndBossTests
    {
        /// <summary>
        /// A new game with its first wave cleared and each wave after it ended until the given one begins.
        /// </summary>
        private static void NewGameAtWave(int wave)
        {
            Play.NewGame();
            GameplayTests.ClearBacteria();
            // Each pass raises one WaveDestroyedEvent for waves 2 up to wave − 1, so
            // NewGameAtWave(14) raises twelve.
            for (var ended = 2; ended < wave; ended++)
                EventManager.RaiseEvent(EventBase<WaveDestroyedEvent>.New());
        }

        [Fact]
        public void TheTutorialsMarkersAreCollectedInTurnAndItsEndReturnsToTheMenu()
        {
            GraphicsThread.Invoke(() =>
            {
                // The number of scores returned before the tutorial is compared at the end to show
                // that finishing the tutorial adds no entry.
                var scores = Play.HighScores.QueryHighscores(null, null, null, null, 10).Length;
                Play.ToMainMenu();
                // Down then Enter picks the menu's second item rather than the first item that
                // NewGame takes.
                Play.Press(Keys.Down);
                Play.Press(Keys.Enter);
                Play.Until(() => Play.Screen<GameplayScreen>() != null && Play.Screen<GameplayScreen>().IsLoaded, 60);
                var finished = false;
                EventManager.Subscribe<TutorialFinishedEvent>(e => finished = true);
                var ship = GameState.Instance.PlayerInfo;

                // Six markers exist at this point and five of them are still uncollected, so one
                // counts as collected already.
                Play.Until(() => Play.Entities<QuestionMark>().Count == 6);
                var five = Play.Entities<QuestionMark>().Where(q => !q.Collected).ToList();
                Assert.Equal(5, five.Count);
                foreach (var mark in five)
                {
                    ship.Position = mark.Position;
                    // Each mark is waited on before the ship moves to the next, so the marks are
                    // reached one at a time in list order.
                    Play.Until(() => mark.Collected);
                }

                Play.Until(() => Play.Entities<QuestionMark>().Count == 7);
                // A bacteria-category bolt strikes the ship directly, and the ship has to survive
                // it.
                ship.HandleCollision(new CollisionInfo { Collidable = new GameplayTests.Bolt { CollisionFilter = new CollisionFilter { Category = CollisionFilters.BacteriaCategory } } });
                Assert.False(ship.IsDead);

                ship.Position = Play.Entities<QuestionMark>().Single(q => !q.Collected).Position;
                // Reaching the last uncollected marker ends the tutorial, and the test allows 20 s
                // to get back to the menu.
                Play.Until(() => Play.Screen<MenuScreen>() != null, 20);
                Assert.True(finished);
                Assert.Equal(scores, Play.HighScores.QueryHighscores(null, null, null, null, 10).Length);
            });
        }

        [Fact]
        public void TheBossNodesGoBerserkWhenOneDiesAndTheLastCompletesTheGame()
        {
            GraphicsThread.Invoke(() =>
            {
                NewGameAtWave(14);
                Play.Until(() => Play.Entities<CaptureBossNode>().Count(n => n.IsActive) == 3, 30);
                var nodes = Play.Entities<CaptureBossNode>();
                var state = typeof(CaptureBossNode).GetField("_state", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                var completed = false;
                EventManager.Subscribe<GameCompletedEvent>(e => completed = true);
                // the nodes stand at the corners of an even triangle round the dish's centre
                for (var i = 0; i < 3; i++)
                    Assert.Equal(1500 * System.Math.Sqrt(3), Vector2.Distance(nodes[i].Position, nodes[(i + 1) % 3].Position), 0);

                GameplayTests.Shoot(nodes[0]);
                // The private state is read by reflection and compared by its name. Killing one
                // node must move both of the others into SpinningUp.
                Assert.Equal("SpinningUp", state.GetValue(nodes[1]).ToString());
                Assert.Equal("SpinningUp", state.GetValue(nodes[2]).ToString());
                GameplayTests.Shoot(nodes[1]);
                Assert.False(completed);
                GameplayTests.Shoot(nodes[2]);
                Assert.True(completed);

                Play.Until(() => Play.Screen<HighScoreScreen>() != null && Play.Screen<HighScoreScreen>().IsLoaded);
                Assert.NotNull(Play.Screen<GameCompletedScreen>());
                // The finished run must leave a score whose statistic is 14, the wave the game was
                // started at.
                Assert.Contains(Play.HighScores.QueryHighscores(null, null, null, null, 10), h => h.Statistic == 14);
            });
        }

        [Fact]
        public void WaveEightsBlobColonyGrowsForTwoMinutesOfPlay()
        {
            GraphicsThread.Invoke(() =>
            {
                NewGameAtWave(8);
                // The deadline is measured in game time. The 150 s limit passed to Until below is
                // measured in wall time.
                var end = GlobalState.Time.TotalGameTime.TotalMinutes + 2;

                // the jellyfish of the wave are killed and the lives kept, so only the blobs are left to grow
                Play.Until(() =>
                {
                    Play.Entities<Jellyfish>().ForEach(j => j.Killed());
                    GameState.Instance.Lives = 3;
                    return GlobalState.Time.TotalGameTime.TotalMinutes > end;
                }, 150);
                // After two minutes of game time with only blobs left, the colony has to number
                // more than 30.
                Assert.True(Play.Entities<TheBlob>().Count > 30);
            });
        }

        [Fact]
        public void FiveNewGamesInARunKeepTheEnginesTablesFromGrowing()
        {
            GraphicsThread.Invoke(() =>
            {
                var resources = typeof(Engine).GetField("_engineResources", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                var processes = typeof(PelraFen.Processes.ProcessManager).GetField("_processes", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
                var action = typeof(Nucleus.Processes.Repeat).GetField("_action", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                int effects = 0, running = 0;
                for (var game = 0; game < 5; game++)
                {
                    Play.NewGame();
                    // Thirty frames holding Right are played so that each game allocates effects
                    // and processes before the tables are read.
                    for (var i = 0; i < 30; i++)
                        Play.Frame(Keys.Right);
                    var table = resources.GetValue(Engine.Instance);
                    var count = (int)table.GetType().GetField("EffectCount").GetValue(table);
                    // an energy ring that a kill left floats for 15 s, so its particles' process is left out while it lives
                    var rings = Play.Entities<Energy>();
                    var attached = ((System.Collections.IList)processes.GetValue(null)).OfType<Nucleus.Processes.Repeat>()
                        .Count(r => !(action.GetValue(r) is System.Action a && a.Target is Energy ring && rings.Contains(ring)));
                    // Game 0 is never compared and game 1 sets the baseline. Games 2 to 4 may
                    // exceed that baseline by at most 10 effects and 8 running processes.
                    if (game == 1)
                        (effects, running) = (count, attached);
                    if (game > 1)
                    {
                        Assert.InRange(count, 0, effects + 10);
                        Assert.InRange(attached, 0, running + 8);
                    }
                }
            });
        }
    }
}
