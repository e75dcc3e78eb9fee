/*
 * Exercises the HighScores table on its own Game, with saves sent to a fresh temporary folder for
 * each test. Entries are made by Score, which ties the date and the note to the score so that
 * entries differ in every field. They are compared as the same objects, or after a reload field by
 * field through Describe. The tests cover keeping the top N with its two events, the query filters
 * and orderings, and a save and load round trip.
 */
using System;
using System.IO;
using System.Linq;
using Highscores2;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Xunit;

namespace Tests
{
    public class HighScoresTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder and no table
        /// carries over between tests.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "highscores-" + Guid.NewGuid().ToString("N"));
        private readonly Game _game = new Game();

        public HighScoresTests()
        {
            // RootFolder is static and is set before any HighScores is made, so every save in the
            // test lands in this folder.
            StorageDevice.RootFolder = _folder;
        }

        public void Dispose()
        {
            _game.Dispose();
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }

        private static Highscore Score(string gamertag, string gametype, int score, int statistic)
        {
            // The date moves by one minute per point, so no two scores share a date.
            return new Highscore(new DateTime(2011, 5, 1).AddMinutes(score), gamertag, gametype, score, statistic, "note " + score);
        }

        private static string[] Describe(params Highscore[] highscores)
        {
            // Reloaded entries are new objects, so each one is compared by its fields joined into
            // one string.
            return highscores.Select(h => string.Join("|", h.Date.Ticks, h.Gamertag, h.Gametype, h.Score, h.Statistic, h.Note)).ToArray();
        }

        [Fact]
        public void AddHighscoreKeepsTheBestNBestFirst()
        {
            var highScores = new HighScores(_game);
            highScores.KeepTopNHighScores(3);
            var found = 0;
            var changed = 0;
            highScores.NewHighscoreFound += (s, e) => found++;
            highScores.HighscoresChanged += (s, e) => changed++;

            var low = Score("ann", "", 100, 1);
            var top = Score("bob", "", 900, 4);
            var second = Score("ann", "", 500, 3);
            var third = Score("cid", "", 300, 2);
            foreach (var h in new[] { low, top, second, third })
                highScores.AddHighscore(h, false);
            var lowest = Score("bob", "", 50, 1);
            highScores.AddHighscore(lowest, false);

            Assert.Equal(new[] { top, second, third }, highScores.QueryHighscores(null, null, null, null, 10));
            Assert.Equal(4, found);
            // HighscoresChanged is counted for all five adds, the rejected 50 included, as the
            // test expects.
            Assert.Equal(5, changed);
        }

        [Fact]
        public void QueryHighscoresFiltersSortsAndLimits()
        {
            var highScores = new HighScores(_game);
            var annA = Score("ann", "a", 500, 1);
            var annB = Score("ann", "b", 400, 5);
            var bobA = Score("bob", "a", 300, 9);
            var bobB = Score("bob", "b", 200, 2);
            foreach (var h in new[] { bobB, annA, bobA, annB })
                highScores.AddHighscore(h, false);

            Assert.Equal(new[] { annA, annB }, highScores.QueryHighscores("ann", null, null, null, 10));
            Assert.Equal(new[] { annA, bobA }, highScores.QueryHighscores(null, "a", null, null, 10));
            // The fourth argument keeps the scores below 400 and drops 400 itself.
            Assert.Equal(new[] { bobA, bobB }, highScores.QueryHighscores(null, null, null, 400, 10));
            // A third argument of 0 orders by statistic, highest first: 9, 5, 2, 1.
            Assert.Equal(new[] { bobA, annB, bobB, annA }, highScores.QueryHighscores(null, null, 0, null, 10));
            // Without it the order is by score, highest first, cut to the limit of 2.
            Assert.Equal(new[] { annA, annB }, highScores.QueryHighscores(null, null, null, null, 2));
            Assert.Empty(highScores.QueryHighscores("cid", null, null, null, 10));
            // The predicate overload also returns scores highest first.
            Assert.Equal(new[] { annB, bobB }, highScores.QueryHighscores(h => h.Gametype == "b"));

            highScores.KeepSomeHighscores(h => h.Gamertag == "bob");
            Assert.Equal(new[] { bobA, bobB }, highScores.QueryHighscores(h => true));
            highScores.ClearLoaded();
            Assert.Empty(highScores.QueryHighscores(h => true));
        }

        [Fact]
        public void SavedHighscoresLoadBackTheSame()
        {
            var first = new HighScores(_game);
            first.StartLoading();
            // Loading finishes within StartLoading here, and an empty folder loads an empty table.
            Assert.True(first.HasLoaded);
            Assert.Empty(first.QueryHighscores(h => true));

            var saved = new[] { Score("ann", "a", 500, 3), Score("bob", "", 300, 2), Score("cid", "b", 100, 1) };
            foreach (var h in saved)
                first.AddHighscore(h, false);

            var second = new HighScores(_game);
            var loaded = 0;
            second.LoadComplete += (s, e) => loaded++;
            second.StartLoading();

            // LoadComplete fires once for the load.
            Assert.Equal(1, loaded);
            Assert.Equal(Describe(saved), Describe(second.QueryHighscores(null, null, null, null, 10)));
        }
    }
}
