namespace CYVENIA.Meteo.Service
{
	/// <summary>
	/// A direction as an x/y pair.
	/// </summary>
	internal struct Vector
	{
		readonly double x;
		readonly double y;

		public Vector(double x, double y)
		{
			this.x = x;
			this.y = y;
		}

		public double X { get { return x; } }
		public double Y { get { return y; } }
	}
}
