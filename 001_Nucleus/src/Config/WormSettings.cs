/*
 * Adds a segment count cap and segment spawn timing to bacteria settings.
 */
using System.Xml.Serialization;

namespace Nucleus.Config
{
    public class WormSettings : BacteriaSettings
    {
        public IntConfigVar MaxSegmentCount;
        public IntConfigVar SegmentSpawnTime;
    }
}
