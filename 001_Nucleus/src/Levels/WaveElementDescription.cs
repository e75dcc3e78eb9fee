/*
 * Data holder for one wave element: bacteria type, release count, start time and spread, radius
 * and grouping options, plus ReleasedSoFar and NextReleaseTime; it has no behaviour.
 */
using PelraFen.Entities;
using Nucleus.Entities;
using PelraFen.Utility;

namespace Nucleus.Levels
{
    public class WaveElementDescription
    {
        public int StartTime { get; set; }
        public BacteriaTypes BacteriaType { get; set; }
        public int NumToRelease { get; set; }
        public int OverHowLong { get; set; }
        public int ItemRadius { get; set; }
        public int SpawnPositionRadius { get; set; }
        public bool Group { get; set; }
        public bool GroupRadius { get; set; }
        public int ReleasedSoFar { get; set; }
        public int NextReleaseTime { get;  set; }
        public bool EquallySpaced { get; set; }
        public int Every { get; set; }
    }
}
