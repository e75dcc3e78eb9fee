/*
 * Holds a set of highscores in memory, orders them through HighscoreComparer and then by date, and
 * stores them as a count-prefixed binary file in a storage container. Adding, loading and
 * KeepTopNHighScores trim the set to the best _topN through KeepTopN, and the methods that change
 * the set raise HighscoresChanged. Loading and saving go through UseContainer, which finds a
 * device by asking listeners first and then showing the device selector, and opens the container
 * asynchronously. Load and Save therefore run in that callback and report through LoadComplete and
 * SaveComplete. The device chosen the first time is kept in _device for later calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

namespace Highscores2
{
    /// <summary>
    ///     Keeps the highscores in memory, best first, and loads and saves them as one file on a storage device
    /// </summary>
    public class HighScores : IScoreStorage
    {
        private const string ContainerName = "Highscores";
        private const string FileName = "highscores.dat";

        /// <summary>
        /// One comparer shared by every instance; Sorted uses it as the primary order.
        /// </summary>
        private static readonly HighscoreComparer Comparer = new HighscoreComparer();

        private readonly Game _game;
        /// <summary>
        /// A set, so adding an equal highscore twice keeps one copy; Keep replaces this whole set
        /// rather than changing it in place.
        /// </summary>
        private HashSet<Highscore> _highscores = new HashSet<Highscore>();
        private StorageDevice _device;
        /// <summary>
        /// int.MaxValue means no limit, since Take(int.MaxValue) keeps everything until
        /// KeepTopNHighScores sets a smaller number.
        /// </summary>
        private int _topN = int.MaxValue;

        /// <summary>
        /// Registers a GamerServicesComponent with the game so gamer services run with it; Dispose
        /// removes that same component.
        /// </summary>
        public HighScores(Game game)
        {
            _game = game;
            GamerServices = new GamerServicesComponent(game);
            game.Components.Add(GamerServices);
        }

        /// <summary>
        /// True once a device is set, either by SetDevice or by the selector in UseContainer.
        /// </summary>
        public bool IsWorking { get { return _device != null; } }

        public bool HasLoaded { get; private set; }

        public GamerServicesComponent GamerServices { get; set; }

        public event EventHandler HighscoresChanged;
        public event HighscoreEventHandler NewHighscoreFound;
        public event EventHandler LoadComplete;
        public event EventHandler SaveComplete;
        /// <summary>
        /// Raised by UseContainer before a load or save while no device is set, so a handler can
        /// call SetDevice and skip the device selector.
        /// </summary>
        public event EventHandler StorageDeviceNeeded;

        public void SetDevice(StorageDevice deviceHandle)
        {
            _device = deviceHandle;
        }

        public void StartLoading()
        {
            UseContainer(Load);
        }

        public void StartSaving()
        {
            UseContainer(Save);
        }

        /// <summary>
        ///     Adds the highscore, keeps the top N and writes the table
        /// </summary>
        public void AddHighscore(Highscore data, bool fromNet)
        {
            // An equal highscore is already held, so nothing changes: no events are raised and
            // nothing is saved.
            if (!_highscores.Add(data))
                return;

            // Trims before the event so the ranks are counted in the trimmed table; the new score
            // itself may be dropped here if it falls below the top N.
            KeepTopN();
            if (_highscores.Member(data) && NewHighscoreFound != null)
            {
                NewHighscoreFound(this, new HighscoreEventArgs
                {
                    Score = data,
                    FromNetwork = fromNet,
                    RankInGamertag = Rank(data, h => h.Gamertag == data.Gamertag),
                    RankInGametype = Rank(data, h => h.Gametype == data.Gametype),
                    RankInGamertagAndGametype = Rank(data, h => h.Gamertag == data.Gamertag && h.Gametype == data.Gametype)
                });
            }
            OnHighscoresChanged();
            // Every accepted score starts a save of the whole table.
            StartSaving();
        }

        public void KeepSomeHighscores(Func<Highscore, bool> toKeep)
        {
            // Where is evaluated while Keep builds a new set, so the old set is only read during
            // the enumeration; no trim or save follows.
            Keep(_highscores.Where(toKeep));
            OnHighscoresChanged();
        }

        /// <summary>
        ///     Keeps the best topn highscores, now and whenever highscores are added or loaded
        /// </summary>
        public void KeepTopNHighScores(int topn)
        {
            // A topn of 0 or below empties the table, since Take returns nothing for it.
            _topN = topn;
            KeepTopN();
            OnHighscoresChanged();
        }

        public void ClearLoaded()
        {
            _highscores.Clear();
            OnHighscoresChanged();
        }

        public Highscore[] QueryHighscores(string gamertag, string gametype, int? statistic, int? score, int nMax)
        {
            // A null gamertag, gametype or score leaves that filter off; score keeps only entries
            // strictly below it.
            IEnumerable<Highscore> result = Sorted().Where(h => (gamertag == null || h.Gamertag == gamertag) &&
                                                                (gametype == null || h.Gametype == gametype) &&
                                                                (score == null || h.Score < score.Value));
            // When a statistic is given, the matches are reordered by Statistic, highest first;
            // OrderByDescending is stable, so equal statistics keep the score-then-date order.
            if (statistic != null)
                result = result.OrderByDescending(h => h.Statistic);

            // nMax caps the result after filtering and ordering.
            return result.Take(nMax).ToArray();
        }

        public IEnumerable<Highscore> QueryHighscores(Func<Highscore, bool> filter)
        {
            // Materialised now, so later additions or clears don't change what the caller
            // enumerates.
            return new List<Highscore>(Sorted().Where(filter));
        }

        public void Dispose()
        {
            _game.Components.Remove(GamerServices);
        }

        /// <summary>
        ///     Best score first; of equal scores the earlier one first
        /// </summary>
        private IEnumerable<Highscore> Sorted()
        {
            return _highscores.OrderBy(h => h, Comparer).ThenBy(h => h.Date);
        }

        private void KeepTopN()
        {
            // Called after adds and loads, so the set holds no more than _topN once they return.
            Keep(Sorted().Take(_topN));
        }

        private void Keep(IEnumerable<Highscore> highscores)
        {
            // Builds a fresh set before swapping it in, because highscores is often a lazy query
            // over the current _highscores, which must not change while it is being enumerated.
            var kept = new HashSet<Highscore>();
            foreach (var highscore in highscores)
                kept.Add(highscore);
            _highscores = kept;
        }

        private int Rank(Highscore data, Func<Highscore, bool> group)
        {
            // Walks the sorted group up to the first entry equal to data; if data isn't in the
            // group, every entry is counted.
            return Sorted().Where(group).TakeWhile(h => h != data).Count() + 1;
        }

        private void OnHighscoresChanged()
        {
            if (HighscoresChanged != null)
                HighscoresChanged(this, EventArgs.Empty);
        }

        /// <summary>
        ///     Opens the container on the device set, or on the one the player chooses, and hands it to the action
        /// </summary>
        private void UseContainer(Action<StorageContainer> action)
        {
            // Listeners get the first chance to provide a device through SetDevice.
            if (_device == null && StorageDeviceNeeded != null)
                StorageDeviceNeeded(this, EventArgs.Empty);

            if (_device != null)
            {
                OpenContainer(action);
                return;
            }

            // Still no device: the player picks one, and the choice is kept in _device so later
            // calls open the container directly.
            StorageDevice.BeginShowSelector(result =>
            {
                _device = StorageDevice.EndShowSelector(result);
                OpenContainer(action);
            }, null);
        }

        private void OpenContainer(Action<StorageContainer> action)
        {
            _device.BeginOpenContainer(ContainerName, result =>
            {
                // The container is disposed as soon as action returns, so action must finish all
                // file work before returning.
                using (var container = _device.EndOpenContainer(result))
                    action(container);
            }, null);
        }

        private void Load(StorageContainer container)
        {
            // With no file, the table stays as it was and loading still completes.
            if (container.FileExists(FileName))
            {
                using (var reader = new BinaryReader(container.OpenFile(FileName, FileMode.Open)))
                {
                    // The file starts with an Int32 count followed by that many records; a count
                    // of 0 or less reads none. Records are added to the entries already held, and
                    // duplicates collapse in the set.
                    for (var count = reader.ReadInt32(); count > 0; count--)
                        _highscores.Add(Highscore.Load(reader));
                }
                // A file written under a larger limit is cut to the current _topN.
                KeepTopN();
            }

            // Set even when no file exists, so HasLoaded means a load attempt finished.
            HasLoaded = true;
            OnHighscoresChanged();
            if (LoadComplete != null)
                LoadComplete(this, EventArgs.Empty);
        }

        private void Save(StorageContainer container)
        {
            // Saved best first in Sorted's order; the count written first is what Load reads to
            // know how many records follow.
            var highscores = Sorted().ToList();
            using (var writer = new BinaryWriter(container.CreateFile(FileName)))
            {
                writer.Write(highscores.Count);
                foreach (var highscore in highscores)
                    highscore.Save(writer);
            }

            if (SaveComplete != null)
                SaveComplete(this, EventArgs.Empty);
        }
    }
}
