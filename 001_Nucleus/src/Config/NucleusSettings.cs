/*
 * Groups integer and float configuration variables as public fields; nothing here reads, defaults
 * or validates them.
 */
namespace Nucleus.Config
{
	public class NucleusSettings
	{
		public IntConfigVar ManaTransferRate;
		public IntConfigVar MinDistanceToShipForManaTransfer;
		public FloatConfigVar InitialScale;
		public IntConfigVar MaximumEnergy;
		public FloatConfigVar MinLightExposure;
		public FloatConfigVar MaxLightExposure;
		public IntConfigVar ManaSpendRate;
	}
}
