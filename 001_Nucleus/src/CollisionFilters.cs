/*
 * Defines the shared collision groups, category bits and masks that entities copy into their
 * collision filters. Each category is a different power of two, so several can be combined as bit
 * flags in one ushort. Each mask starts from all sixteen bits set and XORs out the categories that
 * kind of entity leaves out.
 */
using Microsoft.Xna.Framework.GamerServices;

namespace Nucleus
{
    public static class CollisionFilters
    {
        /// <summary>
        /// Group values are small identifiers kept apart from the category bit flags below.
        /// </summary>
        public static short PlayerItemsGroup = 1;
        public static short NucleusGroup = 2;

        public static ushort PlayerCategory = 1;
        public static ushort EnergyCategory = 2;
        public static ushort ProjectileCategory = 4;
        public static ushort BacteriaCategory = 8;
        public static ushort PowerUpCategory = 16;
        public static ushort WeaponUpgradeCategory = 32;
        public static ushort NucleusCategory = 64;
        public static ushort EnemyBeamCategory = 128;
        public static ushort NucleusBeamCategory = 256;
        public static ushort TutorialQuestionCategory = 512;
        public static ushort BossCategory = 1024;

        /// <summary>
        /// PlayerMask and BacteriaMask keep every bit set, so they exclude no category.
        /// </summary>
        public static ushort PlayerMask = 0xFFFF;
        /// <summary>
        /// Every bit is set in 0xFFFF, so each XOR clears one category, provided it appears only
        /// once. Here 2+8+16+32 = 0x3A is cleared, giving 0xFFC5.
        /// </summary>
        public static ushort ProjectileMask = (ushort) (0xFFFF ^ EnergyCategory ^ PowerUpCategory ^ WeaponUpgradeCategory ^ BacteriaCategory);
        public static ushort EnergyMask = (ushort)(0xFFFF ^ ProjectileCategory ^ NucleusCategory ^ PowerUpCategory^ NucleusBeamCategory);
        public static ushort BacteriaMask = 0xFFFF;
        public static ushort PowerUpMask = (ushort)(0xFFFF ^ ProjectileCategory ^ EnergyCategory ^ NucleusCategory ^ NucleusBeamCategory^ PowerUpCategory^BossCategory);
        public static ushort WeaponUpgradeMask = (ushort)(0xFFFF ^ ProjectileCategory);
        public static ushort NucleusMask = (ushort)(0xFFFF ^ ProjectileCategory ^ EnergyCategory ^ PowerUpCategory^ EnemyBeamCategory);
        public static ushort EnemyBeamMask = (ushort)(0xFFFF ^ ProjectileCategory ^ EnergyCategory ^ PowerUpCategory ^ WeaponUpgradeCategory ^ BacteriaCategory ^ NucleusCategory);
        public static ushort NucleusBeamMask = (ushort)(0xFFFF ^ ProjectileCategory ^ EnergyCategory ^ PowerUpCategory ^ WeaponUpgradeCategory ^ NucleusCategory^ BossCategory);
        public static ushort TutorialQuestionMask = (ushort)(0xFFFF ^ ProjectileCategory ^ NucleusCategory ^ BacteriaCategory);
        public static ushort BossMask = (ushort)(0xFFFF ^ PowerUpCategory^NucleusBeamCategory);
    }
}
