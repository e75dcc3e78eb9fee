
/*
 * Holds a weapon's configurable values for shot timing, velocity, damage, projectile lifetime,
 * bullet count and upgrade tint.
 */
namespace Nucleus.Config
{
    public class WeaponSettings
    {
        public IntConfigVar TimeBetweenShots;
        public IntConfigVar Velocity;
        public ColourConfigVar UpgradeTintColor;
        public IntConfigVar MaxBullets;
        public IntConfigVar ProjectileDamage;
        public IntConfigVar ProjectileLifetime;
    }
}
