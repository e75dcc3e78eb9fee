/*
 * Lists the bacteria kinds, one value per enemy type, plus a Tutorial entry.
 */
namespace Nucleus.Entities
{
    public enum BacteriaTypes
    {
        BloodCell,
        Jellyfish,
        Hepatitis,
        ShieldedHepatitis,
        Mollusk,
        ArmouredCarrier,
        StarDude,
        TheBlob,
        LightningBitch,
        SpikeyBeamBall,
        CaptureBoss,
        Tutorial
    }
}
