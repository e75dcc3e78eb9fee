
/*
 * Adds firing range, weapon recharge time, acceleration and top speed config values to the shared
 * bacteria settings.
 */
namespace Nucleus.Config
{
	public class HepatitisSettings : BacteriaSettings
	{
		public IntConfigVar FiringRange;
		public IntConfigVar WeaponRechargeTime;
		public FloatConfigVar Acceleration;
		public FloatConfigVar MaxSpeed;
	}
}
