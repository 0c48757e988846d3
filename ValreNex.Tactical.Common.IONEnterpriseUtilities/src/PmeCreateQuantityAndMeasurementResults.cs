/*
 * Fixes both result ids as nullable short, so an unset id stays null.
 */
namespace ValreNex.Tactical.Common.IONEnterpriseUtilities
{
	public class PmeCreateQuantityAndMeasurementResults : CreateMeasurementResults<short?, short?>
	{
	}
}
