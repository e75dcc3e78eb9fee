using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

namespace Highscores2
{
    /// <summary>
    ///     A storage system for Highscores
    /// </summary>
    public interface IScoreStorage : IDisposable
    {
        /// <summary>
        ///     true if the storage can be used at the moment - false if it is not
        /// </summary>
        bool IsWorking { get; }

        /// <summary>
        ///     true if the storage has finished loading - false if it s not, or has errors
        /// </summary>
        bool HasLoaded { get; }

        GamerServicesComponent GamerServices { get; set; }

        /// <summary>
        ///     Sets the device that should be used later on
        /// </summary>
        /// <param name="deviceHandle"></param>
        void SetDevice(StorageDevice deviceHandle);

        /// <summary>
        ///     Starts loading data - call SetDevice() before doing so.
        /// </summary>
        void StartLoading();

        /// <summary>
        ///     Starts saving data - call SetDevice() before doing so.
        /// </summary>
        void StartSaving();

        /// <summary>
        ///     Add a highscore
        ///     You need to write this one to save it
        /// </summary>
        /// <param name="data"></param>
        /// <param name="fromNet"></param>
        void AddHighscore(Highscore data, bool fromNet);

        /// <summary>
        ///     Keep only some highscores - discards all highscores that do not match the filter
        /// </summary>
        /// <param name="toKeep">the predicate that highscores check</param>
        void KeepSomeHighscores(Func<Highscore, bool> toKeep);

        /// <summary>
        ///     Clear all highscores loaded
        /// </summary>
        void ClearLoaded();

        /// <summary>
        ///     Retrieve a number of highscores from the storage
        /// </summary>
        /// <param name="gamertag">limit by gamertag</param>
        /// <param name="gametype">limit by gametype</param>
        /// <param name="statistic">sort by statistic</param>
        /// <param name="score">only return scores lower than this - use this in combination with "ascending"</param>
        /// <param name="nMax">return no more than this many highscores</param>
        /// <returns></returns>
        Highscore[] QueryHighscores(string gamertag, string gametype, int? statistic, int? score, int nMax);

        /// <summary>
        ///     Returns all highscores that match the filter
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        IEnumerable<Highscore> QueryHighscores(Func<Highscore, bool> filter);

        /// <summary>
        ///     Something happened to the collection of highscores (example: new highscores arrived)
        /// </summary>
        event EventHandler HighscoresChanged;

        /// <summary>
        ///     A highscore was added to the collection already existing in the highscore storage
        /// </summary>
        event HighscoreEventHandler NewHighscoreFound;

        /// <summary>
        ///     Loading completed
        /// </summary>
        event EventHandler LoadComplete;

        /// <summary>
        ///     Saving completed
        /// </summary>
        event EventHandler SaveComplete;

        /// <summary>
        ///     The storage device that is used has been needed because it was not set in the first place (or it has not been set)
        /// </summary>
        event EventHandler StorageDeviceNeeded;

        void KeepTopNHighScores(int topn);
    }
}
