/*
 * SF08 variant that defaults to subchannel 1. It converts millivolts by adding the offset before
 * dividing by the coefficient, and clamps negative results to zero.
 */
namespace CYVENIA.Meteo.Service
{
	/// <summary>
	/// Пиранометр SF12
	/// </summary>
	public class SF12 : SF08
	{
		public SF12(double coefficient, double offset, int channel) : base(coefficient, offset, channel) {}
		public SF12(double coefficient, double offset) : base(coefficient, offset, 1) {}
		public SF12(Radiometer radiometer, double coefficient, double offset, int channel) : base(radiometer, coefficient, offset, channel) {}
		public SF12(Radiometer radiometer, double coefficient, double offset) : base(radiometer, coefficient, offset, 1) {}

		public override void Readin(double millivolt)
		{
            // E.g. 8 mV with offset 2 and coefficient 5 gives radiation 2.
            double radiation = (offset + (mV = millivolt)) / coefficient;
			base.Readin(new Sunlight(System.Math.Max(radiation, 0)));
		}
	}
}
