namespace CYVENIA.Meteo.Service
{
	/// <summary>
	/// Атмосферное давление.
	/// </summary>
	public class Pressure : Measuring
	{
		double hectopascal;

		/// <summary>
		/// Гектопаскали.
		/// </summary>
		public double Hectopascal { get { return hectopascal; } }
		/// <summary>
		/// Паскали.
		/// </summary>
		public double Pascal { get { return 100 * hectopascal; } }
		/// <summary>
		/// Миллиметры ртутного столба.
		/// </summary>
		public double mmHg { get { return 0.75006 * hectopascal; } }

		internal Pressure(double hectopascal)
		{
			this.hectopascal = hectopascal;
		}

		public override string ToString()
		{
            return string.Format("Hectopascal: {0}", Custom.GetString(hectopascal, "f1", 5));
		}
	}
}
