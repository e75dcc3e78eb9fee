/*
 * Adds scale-before-splitting, scale duration and initial growth rate values to the bacteria
 * settings.
 */
using Nucleus.Config;

namespace Nucleus.Entities
{
	public class TheBlobSettings : BacteriaSettings
	{
		public FloatConfigVar TargetScaleBeforeSplitting;
		public IntConfigVar TargetScaleDuration;
		public FloatConfigVar InitialGrowthRate;
	}
}
