/*
 * Holds player tuning values as config variables: invulnerability timing, the mana cap and maximum
 * speed.
 */
namespace Nucleus.Config
{
    public class PlayerSettings
    {
        public IntConfigVar InvulnerabilityPeriodAfterReset;
        public IntConfigVar InvulnerabilityFlashSpeed;
        public IntConfigVar MaxCollectedMana;
        public IntConfigVar MaxSpeed;
    }
}
