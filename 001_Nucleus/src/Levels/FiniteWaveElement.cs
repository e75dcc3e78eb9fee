/*
 * Releases a fixed number of bacteria of one type at positions precomputed around the world
 * centre, spread out over time. Initialize fills the position table and Start records the
 * activation time and first delay. Callers then poll ShouldSpawnEntity and call SpawnNextEntity
 * until HasFinishedSpawning is true; Reset rewinds the count and the delay. Times are compared in
 * seconds of total game time.
 */
using System;
using PelraFen;
using PelraFen.Events;
using Microsoft.Xna.Framework;
using Nucleus.Entities;
using Nucleus.Events;
using PelraFen.Entities;

namespace Nucleus.Levels
{
    public class FiniteWaveElement : IWaveElement
    {
        private readonly BacteriaTypes _bacteriaType;
        private int _releasedSoFar;
        private Vector2[] _waveItemPositions;
        private int _activationTime;
        private int _nextReleaseTime;

        public FiniteWaveElement(BacteriaTypes bacteriaType)
        {
            _bacteriaType = bacteriaType;
        }

        public int NumToRelease { get; set; }
        public int SpawnPositionRadius { get; set; }
        public int BacteriaRadius { get; set; }
        public int StartTime { get; set; }
        public int OverHowLong { get; set; }
        public bool SpaceEvenly { get; set; }

        public void Initialize()
        {
            var worldCenter = GameState.Instance.World.WorldCenter;
            var radius = GameState.Instance.World.WorldRadius - 300f;

            _waveItemPositions = new Vector2[NumToRelease];
            float circleRadians = (float)(GlobalState.Random.NextDouble() * MathHelper.TwoPi);

            for (int i = 0; i < NumToRelease; i++)
            {
                if (!SpaceEvenly)
                {
                    var randomValue = GlobalState.Random.NextDouble();
                    circleRadians = (float)(randomValue * MathHelper.TwoPi);
                }

                double rho;

                if (SpawnPositionRadius != 0)
                {
                    rho = SpawnPositionRadius;
                }
                else
                {
                    // The square root pushes random distances outward, as for an even spread over
                    // a disc's area; with radius 1700, a draw of 0.25 gives 0.5 × 1700 − 100 =
                    // 750.
                    rho = Math.Sqrt(GlobalState.Random.NextDouble()) * radius - Math.Max(100, BacteriaRadius);
                }

                // 300 is added back to every distance. SpawnPositionRadius 500 puts each item 800
                // from the centre, and a random distance of at most radius − 100 keeps items at
                // least 100 inside the world edge.
                _waveItemPositions[i] = new Vector2((float)(Math.Cos(circleRadians) * (rho + 300) + worldCenter.X), (float)(Math.Sin(circleRadians) * (rho + 300) + worldCenter.Y));

                if (SpaceEvenly)
                {
                    // Steps by a full turn divided by the count, so 4 items sit 90 degrees apart,
                    // starting from the random angle.
                    circleRadians += MathHelper.TwoPi / NumToRelease;
                    if (circleRadians > MathHelper.TwoPi)
                    {
                        circleRadians -= MathHelper.TwoPi;
                    }
                }
            }
        }

        public bool ShouldSpawnEntity()
        {
            var elapsed = GlobalState.Time.TotalGameTime.TotalSeconds - _activationTime;

            return (_releasedSoFar < NumToRelease &&
                    elapsed > StartTime + _nextReleaseTime);
        }

        public IEntity SpawnNextEntity()
        {
            var entity = EntityFactory.CreateEntity(_bacteriaType);
            entity.Position = _waveItemPositions[_releasedSoFar];

            var spawnEntityEvent = EventBase<SpawnEntityEvent>.New();
            spawnEntityEvent.Entity = entity;
            EventManager.RaiseEvent(spawnEntityEvent);

            _releasedSoFar++;

            // With OverHowLong 10 and 5 items, the offsets are 2 from Start, then 4, 6, 8 and 10.
            // With OverHowLong 0 the offset stays 0, so once StartTime has passed, every poll
            // allows a release.
            if (OverHowLong > 0)
            {
                _nextReleaseTime = (int)(((float)(OverHowLong) / (float)NumToRelease) * (_releasedSoFar + 1));
            }

            return entity;
        }

        public bool HasFinishedSpawning()
        {
            return _releasedSoFar == NumToRelease;
        }

        /// <summary>
        /// Start must be called again to restore the first delay.
        /// </summary>
        public void Reset()
        {
            _releasedSoFar = 0;
            _nextReleaseTime = 0;
        }

        public void Start(int startTime)
        {
            _activationTime = startTime;

            if (OverHowLong > 0)
            {
                // Integer division here but float division later: OverHowLong 10 with 3 items
                // releases at 3, then 6, then 10.
                _nextReleaseTime = (OverHowLong / NumToRelease);
            }
        }
    }
}
