/*
 * Holds mine tuning values: tint colour, blast expansion duration and damping, and maximum blast
 * radius.
 */
using Nucleus.Config;

namespace Nucleus.Entities
{
    public class MineSettings
    {
        public ColourConfigVar TintColour;
        public IntConfigVar BlastExpansionDuration;
        public FloatConfigVar BlastExpansionDamping;
        public IntConfigVar MaxBlastRadius;
    }
}
