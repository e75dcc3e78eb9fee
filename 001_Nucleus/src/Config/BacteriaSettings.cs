/*
 * Groups a bacterium's health, points, mana and contact-damage config values.
 */
namespace Nucleus.Config
{
    public class BacteriaSettings
    {
        public IntConfigVar Health;
        public IntConfigVar Points;
        public IntConfigVar Mana;
        public IntConfigVar ContactDamage;
    }
}
