/*
 * Mutable pair of a numeric value and its unit, with no conversion between units.
 */
namespace garvito.ngp.Common
{
	public class Temperature
	{
		public double				Value;
		public ETemperatureUnit		Unit;

		public Temperature(double value, ETemperatureUnit unit)
		{
			Value	= value;
			Unit	= unit;

		}
	}
}
