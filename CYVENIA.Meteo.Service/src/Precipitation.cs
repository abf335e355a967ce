/*
 * Stores a precipitation amount in millimetres and converts it to grams at 20 per millimetre. The
 * addition operator sums two amounts into a new object and leaves both operands unchanged.
 */
namespace CYVENIA.Meteo.Service
{
	/// <summary>
	/// Осадки.
	/// </summary>
	public class Precipitation : Measuring
	{
        protected double millimetres;

		/// <summary>
		/// Миллиметры.
		/// </summary>
		public double Millimetres { get { return millimetres; } }
		/// <summary>
		/// Граммы.
		/// </summary>
		public double Grams { get { return millimetres * 20; } }

		internal Precipitation()
		{
			this.millimetres = 0.0;
		}

		internal Precipitation(double millimetres) 
		{
			this.millimetres = millimetres;
		}

		public override string ToString()
		{
            return string.Format("Precipitation: {0}", Custom.GetString(millimetres, "f4" , 6));
		}

		/// <summary>
		/// Example: 1.5 mm plus 0.25 mm gives a new object holding 1.75 mm.
		/// </summary>
		public static Precipitation operator +(Precipitation a, Precipitation b)
		{
			return new Precipitation(a.Millimetres + b.Millimetres);
		}
	}
}
