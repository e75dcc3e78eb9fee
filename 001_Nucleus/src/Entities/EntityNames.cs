/*
 * Fixed string keys for the particle effects, one read-only property per effect, so callers share
 * one spelling instead of retyping literals.
 */
namespace Nucleus.Entities
{
    public static class EntityNames
    {
        /// <summary>
        /// Unlike every other key here, this value starts with an uppercase letter, so a
        /// case-sensitive lookup must use exactly this string.
        /// </summary>
        public static string EnergyParticles
        {
            get { return "EnergyParticles"; }
        }

        public static string JellyfishTailParticles
        {
            get { return "jellyfishTailParticles"; }
        }

        public static string PowerUpFireworksParticles
        {
            get { return "powerUpFireworksParticles"; }
        }

        public static string EnergyPickedUpParticles
        {
            get { return "energyPickedUpParticles"; }
        }

        public static string JellyfishExplosionParticles
        {
            get { return "jellyfishExplosionParticles"; }
        }

        public static string HepatitisExplosionParticles
        {
            get { return "hepatitisExplosionParticles"; }
        }

        public static string BloodCellExplosionParticles
        {
            get { return "bloodCellExplosionParticles"; }
        }
    }
}
