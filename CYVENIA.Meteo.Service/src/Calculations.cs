using System;

namespace CYVENIA.Meteo.Service
{
	/// <summary>
	/// Psychrometric formulas: saturation vapour pressure by Magnus (WMO constants over water).
	/// </summary>
	public static class Calculations
	{
		/// <summary>
		/// Psychrometer coefficient of a ventilated psychrometer, 1/°C.
		/// </summary>
		const double A = 0.000662;

		static double SaturationPressure(double celsius)
		{
			return 6.112 * Math.Exp(17.62 * celsius / (243.12 + celsius));
		}

		/// <summary>
		/// Relative humidity, %, from the dry and wet bulb temperatures and the air pressure.
		/// </summary>
		public static double Humidity(double dryC, double wetC, double hPa)
		{
			double vapour = SaturationPressure(wetC) - A * hPa * (dryC - wetC);
			return 100.0 * vapour / SaturationPressure(dryC);
		}

		/// <summary>
		/// Dew point, °C, from the temperature and the relative humidity, %.
		/// </summary>
		public static double Dewpoint(double tempC, double relativeHumidity)
		{
			double gamma = Math.Log(relativeHumidity / 100.0) + 17.62 * tempC / (243.12 + tempC);
			return 243.12 * gamma / (17.62 - gamma);
		}
	}
}
