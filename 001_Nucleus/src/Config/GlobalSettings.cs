/*
 * Groups three integer configuration variables and has no behaviour of its own.
 */
namespace Nucleus.Config
{
    public class GlobalSettings
    {
        public IntConfigVar PlayerResetTime;
        public IntConfigVar BacteriaSpawnRate;
        public IntConfigVar PointsBetweenMultiplierIncreases;
    }
}
