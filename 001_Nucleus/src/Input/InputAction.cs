using Nucleus.Weapons;

namespace Nucleus.Input
{

    /// <summary>
    ///     Actions that the player can take - pressed keys or mouse movement can be
    ///     attached to these actions in an IInput
    /// </summary>
    public enum InputAction
    {
        ActivatePowerUp,

        WeaponBoost,

        Pause,

        SpeedBoost,

        MenuUp,

        MenuDown,

        MenuSelect,

        DropMine,

        FireNucleusBeams,
        MenuBack,
        PlayAgain,

        ReturnToMenu
    }
}
