/*
 * Holds the ordered waves of one play-through and steps through them. The constructor fills the
 * list with either one tutorial wave or a fourteen-wave campaign, then initialises every wave.
 * SpawnFirstWave activates wave 0, Update drives only the current wave with the game time, and
 * NextWave deactivates the current wave and activates the next. Each time a wave starts a
 * WaveBeginningEvent with a one-based number is raised; after the last wave NextWave only
 * deactivates it and the index stays there.
 */
using System.Collections.Generic;
using PelraFen;
using PelraFen.Entities;
using PelraFen.Events;
using Microsoft.Xna.Framework;
using Nucleus.Entities;
using Nucleus.Events;
using Color = Microsoft.Xna.Framework.Color;

namespace Nucleus.Levels
{
    public class Level
    {
        private int _currentWaveIndex;
        private List<Wave> _waves;

        /// <summary>
        /// Wave Initialize can only run once a load method has filled _waves, so it comes after the
        /// branch.
        /// </summary>
        public Level(bool loadTutorial)
        {
            Initialize();

            if (loadTutorial)
            {
                LoadTutorial();
            }
            else
            {
                LoadWaves();
            }
            
            foreach (var wave in _waves)
            {
                wave.Initialize();
            }
        }

        private void LoadTutorial()
        {
            // A single wave releasing one Tutorial bacterium at once; with only one wave, NextWave
            // never advances.
            _waves = new List<Wave>
                {
                    new Wave(new IWaveElement[]
                        {
                            new FiniteWaveElement(BacteriaTypes.Tutorial) {NumToRelease = 1, OverHowLong = 0}
                        })
                };
        }

        private void LoadWaves()
        {
            // List order is play order, so inserting a wave renumbers every later
            // WaveBeginningEvent. Most waves pair finite elements with an infinite Hepatitis or
            // ShieldedHepatitis element at SpawnPositionRadius 1100. ArmouredCarrier pairs are
            // fixed at points mirrored about x = 2000 in wave five and y = 2000 in wave six. Wave
            // eight releases three evenly spaced Jellyfish rings at radii 1500, 1300 and 1100 with
            // StartTime 0, 10 and 20. TheBlob appears from wave eight, and the last wave holds one
            // CaptureBoss.
            _waves = new List<Wave>
                {
                    new Wave(new IWaveElement[]
                        {
                            new FiniteWaveElement(BacteriaTypes.BloodCell) { NumToRelease = 50, OverHowLong = 0 },
                            new InfiniteWaveElement(BacteriaTypes.Hepatitis, 5000) { SpawnPositionRadius = 1100}
                        }),
                    new Wave(new IWaveElement[]
                        {
                            new InfiniteWaveElement(BacteriaTypes.Hepatitis, 5000) { SpawnPositionRadius = 1100}, 
                            new FiniteWaveElement(BacteriaTypes.Jellyfish) { NumToRelease = 50, OverHowLong = 60}
                        }),
                    new Wave(new IWaveElement[]
                        {
                            new FiniteWaveElement(BacteriaTypes.BloodCell) {NumToRelease = 100, OverHowLong = 0},
                            new FiniteWaveElement(BacteriaTypes.StarDude) {NumToRelease = 20, OverHowLong = 20},
                            new InfiniteWaveElement(BacteriaTypes.Hepatitis, 4500) { SpawnPositionRadius = 1100}
                        }),
                    new Wave(new IWaveElement[]
                        {
                            new FiniteWaveElement(BacteriaTypes.BloodCell) {NumToRelease = 100, OverHowLong = 0},
                            new FiniteWaveElement(BacteriaTypes.Jellyfish) {NumToRelease = 60, OverHowLong = 30},
                            new FiniteWaveElement(BacteriaTypes.StarDude) {NumToRelease = 20, OverHowLong = 20},
                            new InfiniteWaveElement(BacteriaTypes.Hepatitis, 4000) { SpawnPositionRadius = 1100}
                        }),
                    new Wave(new IWaveElement[]
                        {
                            new FixedPositionWaveElement(BacteriaTypes.ArmouredCarrier, new Vector2(700, 1900)), 
                            new FixedPositionWaveElement(BacteriaTypes.ArmouredCarrier, new Vector2(3300, 1900)),
                            new InfiniteWaveElement(BacteriaTypes.Hepatitis, 4000) {SpawnPositionRadius = 1100}
                        }),
                    new Wave(new IWaveElement[]
                        {
                            new FiniteWaveElement(BacteriaTypes.BloodCell) {NumToRelease = 100, OverHowLong = 0},
                            new FiniteWaveElement(BacteriaTypes.Jellyfish) {NumToRelease = 70, OverHowLong = 90},
                            new FiniteWaveElement(BacteriaTypes.StarDude) {NumToRelease = 30, OverHowLong = 60},
                            new FixedPositionWaveElement(BacteriaTypes.ArmouredCarrier, new Vector2(1900, 700)), 
                            new FixedPositionWaveElement(BacteriaTypes.ArmouredCarrier, new Vector2(1900, 3300)), 
                            new InfiniteWaveElement(BacteriaTypes.Hepatitis, 5000) {SpawnPositionRadius = 1100}
                        }),
                    new Wave(new IWaveElement[]
                        {
                            new FiniteWaveElement(BacteriaTypes.SpikeyBeamBall) {NumToRelease = 3, OverHowLong = 0, BacteriaRadius = 300, SpawnPositionRadius = 800, SpaceEvenly = true}, 
                            new InfiniteWaveElement(BacteriaTypes.ShieldedHepatitis, 3500) {SpawnPositionRadius = 1100}
                        }),
                    new Wave(new IWaveElement[]
                        {
                            new FiniteWaveElement(BacteriaTypes.Jellyfish) {NumToRelease = 10, OverHowLong = 0, SpaceEvenly = true, SpawnPositionRadius = 1500},
                            new FiniteWaveElement(BacteriaTypes.Jellyfish) {NumToRelease = 10, OverHowLong = 0, SpaceEvenly = true, SpawnPositionRadius = 1300, StartTime = 10},
                            new FiniteWaveElement(BacteriaTypes.Jellyfish) {NumToRelease = 10, OverHowLong = 0, SpaceEvenly = true, SpawnPositionRadius = 1100, StartTime = 20}, 
                            new InfiniteWaveElement(BacteriaTypes.TheBlob, 6000) {ItemRadius = 200}
                        }),
                    new Wave(new IWaveElement[]
                        {
                            new InfiniteWaveElement(BacteriaTypes.ShieldedHepatitis, 7000) {SpawnPositionRadius = 1100},
                            new FiniteWaveElement(BacteriaTypes.Jellyfish) {NumToRelease = 10, OverHowLong = 0, SpaceEvenly = true, SpawnPositionRadius = 1500, StartTime = 5},
                            new FiniteWaveElement(BacteriaTypes.ArmouredCarrier) {NumToRelease = 3, OverHowLong = 0, SpaceEvenly = true, SpawnPositionRadius = 1000}, 
                            new InfiniteWaveElement(BacteriaTypes.TheBlob, 7000) {ItemRadius = 200}
                        }),
                    new Wave(new IWaveElement[]
                        {
                            new FiniteWaveElement(BacteriaTypes.StarDude) {NumToRelease = 10, OverHowLong = 0},
                            new FiniteWaveElement(BacteriaTypes.Jellyfish) {NumToRelease = 10, OverHowLong = 90},
                            new FiniteWaveElement(BacteriaTypes.ArmouredCarrier) {NumToRelease = 4, OverHowLong = 0, SpaceEvenly = true, SpawnPositionRadius = 1000},
                            new InfiniteWaveElement(BacteriaTypes.ShieldedHepatitis, 7000) {SpawnPositionRadius = 1100},
                            new InfiniteWaveElement(BacteriaTypes.TheBlob, 7000) {ItemRadius = 200}
                        }),
                    new Wave(new IWaveElement[]
                        {
                            new FiniteWaveElement(BacteriaTypes.Jellyfish) {NumToRelease = 100, OverHowLong = 0},
                            new FiniteWaveElement(BacteriaTypes.ArmouredCarrier) {NumToRelease = 5, OverHowLong = 0, SpaceEvenly = true, SpawnPositionRadius = 1000}, 
                            new InfiniteWaveElement(BacteriaTypes.ShieldedHepatitis, 7000) {SpawnPositionRadius = 1100},
                            new InfiniteWaveElement(BacteriaTypes.TheBlob, 7000) {ItemRadius = 200}
                        }),
                    new Wave(new IWaveElement[]
                        {
                            new FiniteWaveElement(BacteriaTypes.Jellyfish) {NumToRelease = 100, OverHowLong = 90},
                            new FiniteWaveElement(BacteriaTypes.ArmouredCarrier) {NumToRelease = 6, OverHowLong = 0, SpaceEvenly = true, SpawnPositionRadius = 1000}, 
                            new InfiniteWaveElement(BacteriaTypes.ShieldedHepatitis, 4000) {SpawnPositionRadius = 1100},
                            new InfiniteWaveElement(BacteriaTypes.TheBlob, 7000) {ItemRadius = 200}
                        }),
                    new Wave(new IWaveElement[]
                        {
                            new FiniteWaveElement(BacteriaTypes.Jellyfish) {NumToRelease = 100, OverHowLong = 80},
                            new FiniteWaveElement(BacteriaTypes.StarDude) {NumToRelease = 30, OverHowLong = 60},
                            new InfiniteWaveElement(BacteriaTypes.ShieldedHepatitis, 4000) {SpawnPositionRadius = 1100},
                            new FiniteWaveElement(BacteriaTypes.TheBlob) {NumToRelease = 10, OverHowLong = 0, SpaceEvenly = true, SpawnPositionRadius = 800}
                        }),
                
                    new Wave(new IWaveElement[]
                        {
                            new FiniteWaveElement(BacteriaTypes.CaptureBoss) {NumToRelease = 1}, 
                            new InfiniteWaveElement(BacteriaTypes.Hepatitis, 5000) {SpawnPositionRadius = 1100}
                        })
                };
        }

        public string Name { get; set; }
        /// <summary>
        /// Must stay between 0 and the wave count minus one; any other value makes list indexing
        /// throw ArgumentOutOfRangeException.
        /// </summary>
        public int CurrentWaveIndex
        {
            get { return _currentWaveIndex; }
            set { _currentWaveIndex = value; }
        }

        public void Initialize()
        {   
        }

        /// <summary>
        /// Leaves the current index as it is; SpawnFirstWave sets it back to 0.
        /// </summary>
        public void Reset()
        {
            foreach (var wave in _waves)
            {
                wave.Reset();
            }
        }

        /// <summary>
        /// Asks only the wave at the current index.
        /// </summary>
        public bool HasCurrentWaveFinishedSpawning()
        {
            return _waves[_currentWaveIndex].FinishedSpawning();
        }
        
        /// <summary>
        /// Starts from index 0 whatever the earlier progress and announces it as wave 1.
        /// </summary>
        public void SpawnFirstWave()
        {
            _currentWaveIndex = 0;
            _waves[0].Activate();
            RaiseWaveBeginningEvent();
        }

        private void RaiseWaveBeginningEvent()
        {
            var waveBeginningEvent = EventBase<WaveBeginningEvent>.New();
            // One-based: index 0 is announced as wave 1 and the campaign's index 13 as wave 14.
            waveBeginningEvent.WaveNumber = _currentWaveIndex + 1;
            EventManager.RaiseEvent(waveBeginningEvent);
        }

        public void Update()
        {
            // Passes the absolute game time, truncated to int milliseconds, not the time since the
            // last frame.
            _waves[_currentWaveIndex].Update((int)GlobalState.Time.TotalGameTime.TotalMilliseconds);
        }

        public void NextWave()
        {
            // Deactivation comes before the last-wave check, so on the final wave this stops it
            // without activating anything or raising an event.
            _waves[_currentWaveIndex].Deactivate();
            if (_currentWaveIndex == _waves.Count - 1)
            {
                return;
            }
            _currentWaveIndex++;
            _waves[_currentWaveIndex].Activate();
            RaiseWaveBeginningEvent();   
        }
    }
}
