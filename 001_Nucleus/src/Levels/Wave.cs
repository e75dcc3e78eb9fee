/*
 * Groups a set of wave elements and drives them together. Initialize and Reset pass straight
 * through to each element. Activate stamps a start time and starts every element with it. Update
 * lets each element spawn at most one entity per call, when that element reports it should. The
 * wave counts as finished spawning only once every element says so.
 */
using System.Collections.Generic;
using PelraFen;
using Nucleus.Entities;
using Nucleus.Events;

namespace Nucleus.Levels
{
    public class Wave
    {
        public const int BufferToOuterEdge = 100;
        public const int InnerBufferZoneRadius = 300;

        List<IWaveElement> _waveElements;

        // -------------------------------------- constructors ------------------------------------

        public Wave(params IWaveElement[] waveElements)
        {
            _waveElements = new List<IWaveElement>(waveElements);
        }

        // ---------------------------------------- properties --------------------------------------

        public Level Level { get; set; }
        public int StartTime { get; set; }

        // -------------------------------------- public methods ------------------------------------

        public void Initialize()
        {
            foreach (var waveElement in _waveElements)
            {
                waveElement.Initialize();
            }
        }

        public bool FinishedSpawning()
        {
            var numWaveElements = _waveElements.Count;
            // An empty wave has no elements to check and reports finished at once.
            for (var index = 0; index < numWaveElements; index++)
            {
                if (!_waveElements[index].HasFinishedSpawning())
                {
                    return false;
                }
            }
            return true;
        }
 
        public void Activate()
        {
            // Game time in whole seconds, truncated, so 12.9 s becomes 12. Every element receives
            // the same value.
            StartTime = (int) GlobalState.Time.TotalGameTime.TotalSeconds;
            foreach (var waveElement in _waveElements)
            {
                waveElement.Start(StartTime);
            }
        }

        public void Deactivate()
        {
        }

        public void Update(int time)
        {
            var numWaveElements = _waveElements.Count;
            for (var index = 0; index < numWaveElements; index++)
            {
                // Each element decides for itself whether to spawn, so a single call never spawns
                // more than one entity per element.
                if (_waveElements[index].ShouldSpawnEntity())
                {
                    _waveElements[index].SpawnNextEntity();
                }
            }
        }

        public void Reset()
        {
            foreach (var waveElement in _waveElements)
            {
                waveElement.Reset();
            }
        }
    }
}
