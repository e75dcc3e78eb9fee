/*
 * Gives the prokaryotic bacterium its own settings type, with no fields beyond the shared bacteria
 * ones.
 */
namespace Nucleus.Config
{
	public class ProkaryoticSettings : BacteriaSettings
	{
	}
}
