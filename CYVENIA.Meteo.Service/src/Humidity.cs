/*
 * Holds a relative humidity value, either given directly or computed by Calculations.Humidity from
 * the air and wet temperatures in Celsius and the pressure in hectopascals; ToString prints it
 * with one decimal.
 */
using System;

namespace CYVENIA.Meteo.Service
{
    public class Humidity : Measuring
    {
        private double relative;

        public double Relative
        {
            get { return relative; }
        }

        internal Humidity(double relative)
        {
            this.relative = relative;
        }
        public Humidity(Temperature air, Temperature wet, Pressure pressure)
        {
            relative = Calculations.Humidity(air.Celsius, wet.Celsius, pressure.Hectopascal);
        }

        public override string ToString()
        {
            return String.Format("Relative: {0}", Custom.GetString(relative, "f1", 5));
        }
    }
}
