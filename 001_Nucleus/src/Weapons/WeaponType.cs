namespace Nucleus.Weapons
{
    /// <summary>
    ///     The different weapons that the horse-ship nucleus can fire projectiles from.
    /// </summary>
    public enum WeaponType
    {
        /// <summary>
        ///     Fires red projectiles
        /// </summary>
        Red = 0,

        /// <summary>
        ///     Fires green projectiles
        /// </summary>
        Green = 1,

        /// <summary>
        ///     Fires blue projectiles
        /// </summary>
        Blue = 2
    }
}
