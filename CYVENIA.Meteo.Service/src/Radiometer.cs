/*
 * Base radiation instrument over a list of Sunlight measurings. Total reports their mean scaled by
 * 3.6, and instrument data carries the current measuring's radiation rounded to four places.
 */
namespace CYVENIA.Meteo.Service
{
	/// <summary>
	/// Пиранометр (базовый класс).
	/// </summary>
	public class Radiometer : Instrument<Sunlight>
	{
		public Radiometer()
		{
            period = 60;
		}

		public Radiometer(Radiometer radiometer) : base(radiometer)
		{
		}

        public Sunlight Total
        {
            get 
            {
                if ( Measurings.Count > 0 )
                {
                    double sum = 0;
                    foreach (Sunlight k in Measurings)
                        sum += k.Radiation;
					// The mean is multiplied by 3.6; e.g. readings 100 and 200 average 150, giving
					// 540.
					return new Sunlight( 3.6 * (sum / Measurings.Count) );
                }
				
				// An empty list yields a zero total rather than dividing by a zero count.
				return new Sunlight(0);
            }
        }
		public override void GetInstrumentData(InstrimentInfo info)
		{
			info.AddValue("Radiation", System.Math.Round(Measuring.Radiation, 4));
		}
	}
}
