/*
 * Names four states a capture boss node can be in.
 */
namespace Nucleus.Entities
{
    public enum CaptureBossNodeState
    {
        ManagerControlled,
        SpinningUp,
        Charging,
        Recovering
    }
}
