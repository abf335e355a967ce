using System;

namespace CYVENIA.Meteo.Service
{
	/// <summary>
	/// Аргумент события изменения статуса грозового разряда.
	/// </summary>
	[Serializable]
	public sealed class StormEventArgs : System.EventArgs
	{
		/// <summary>
		/// Условие, при котором было сгенерировано событие: -30, -20, ... 50.
		/// Если смена статуса грозового разряда произошла не по критерию
		/// грозового разряда, а в связи с отсутствием разрядов в течении
		/// определенного времени, то свойство Criterion имеет значение null.
		/// </summary>
		public double? Criterion { get { return criterion; }}
		/// <summary>
		/// Состояние события: восходящая(UP) или нисходящая(DOWN).
		/// </summary>
		public bool Up { get { return up; } }

		/// <summary>
		/// Null when the change came from a quiet period rather than from a threshold.
		/// </summary>
		private double? criterion;
		/// <summary>
		/// The single-argument constructor always reports a rising event.
		/// </summary>
		private bool up = true;

		/// <summary>
		/// Конструктор активного события.
		/// </summary>
		/// <param name="criterion">Критерий события.<see cref="StormsCriteria"/></param>
		public StormEventArgs(double? criterion)
		{
			this.criterion = criterion;
		}

		public StormEventArgs(double? criterion, bool up)
		{
			this.criterion = criterion;
			this.up = up;
		}
	}
}
