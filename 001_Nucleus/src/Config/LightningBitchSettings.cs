/*
 * Adds an AreaOfInfluence integer setting, filled by field name when loaded.
 */
namespace Nucleus.Config
{
    public class LightningBitchSettings : BacteriaSettings
    {
        #region Mandatory config

        public IntConfigVar AreaOfInfluence;

        #endregion Mandatory config
    }
}
