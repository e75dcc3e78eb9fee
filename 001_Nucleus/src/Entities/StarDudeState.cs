/*
 * The two modes of the StarDude enemy: attacking or dodging fire.
 */
namespace Nucleus.Entities
{
    public enum StarDudeState
    {
        Attacking,
        DodgingFire
    }
}
