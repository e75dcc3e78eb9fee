/*
 * Extends the bacteria settings with beam interval and duration; FiringState reads the duration in
 * milliseconds.
 */
namespace Nucleus.Entities
{
    public class SpikeyBeamBallSettings : Config.BacteriaSettings
    {
        public Config.IntConfigVar FireBeamsInterval;
        public Config.IntConfigVar FireBeamsDuration;
    }
}
