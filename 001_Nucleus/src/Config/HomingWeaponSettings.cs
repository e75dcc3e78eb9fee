
/*
 * Adds a configurable seek radius to the shared weapon settings.
 */
namespace Nucleus.Config
{
    public class HomingWeaponSettings : WeaponSettings
    {
        public IntConfigVar SeekRadius;
    }
}
