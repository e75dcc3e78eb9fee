/*
 * Names five capture boss manager states, from rotating to beserk.
 */
namespace Nucleus.Entities
{
    public enum CaptureBossManagerState
    {
        Rotating,
        Reconfiguring,
        PreparingToFire,
        Firing,
        BeserkMode
    }
}
