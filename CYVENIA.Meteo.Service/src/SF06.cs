/*
 * SF08 variant that defaults to subchannel 1. It converts millivolts by subtracting the offset and
 * dividing by the coefficient, then clamps negative radiation to zero.
 */
using System;

namespace CYVENIA.Meteo.Service
{
	/// <summary>
	/// Пиранометр SF06
	/// </summary>
	public class SF06 : SF08
	{
		public SF06(double coefficient, double offset, int channel) 
			: base(coefficient, offset, channel) {}

		public SF06(double coefficient, double offset) : base(coefficient, offset, 1) {}

		public SF06(Radiometer radiometer, double coefficient, double offset, int channel) 
			: base(radiometer, coefficient, offset, channel) {}

		public SF06(Radiometer radiometer, double coefficient, double offset) 
			: base(radiometer, coefficient, offset, 1) {}

		public override void Readin(double millivolt)
		{
            double radiation = ((mV = millivolt) - offset) / coefficient;
			// E.g. 4 mV with offset 5 and coefficient 2 gives -0.5, which is stored as 0.
			base.Readin(new Sunlight(Math.Max(radiation, 0)));
		}
	}
}
