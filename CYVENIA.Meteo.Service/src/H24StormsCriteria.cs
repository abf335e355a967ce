using System;
using System.Xml;

namespace CYVENIA.Meteo.Service
{
	/// <summary>
	/// Критерии грозового разряда в зависимости от времени суток.
	/// </summary>
	public class H24StormsCriteria
	{
		TimeOfDayCriteria day;
		TimeOfDayCriteria night;

		/// <summary>
		/// Конструктор критериев грозового разряда с учетом времени суток.
		/// </summary>
		/// <param name="day">Критерии грозового разряда для дневного времени.</param>
		/// <param name="night">Критерии грозового разряда для ночного времени.</param>
		public H24StormsCriteria(TimeOfDayCriteria day, TimeOfDayCriteria night)
		{
			this.day = day;
			this.night = night;
		}

		/// <summary>
		/// Конструктор критериев грозового разряда с учетом времени суток.
		/// </summary>
		/// <param name="xmlElement">XML документ.
		/// <code>
		///	<XmlStormsCriteria>
		///		<Day>
		///			<StormsCriteria>
		///				<Threshold>-300</Threshold>
		///				<Threshold>200</Threshold>
		///				<Threshold>300</Threshold>
		///			</StormsCriteria>
		///		</Day>
		///		<Night>
		///			<StormsCriteria>
		///				<Threshold>-100</Threshold>
		///				<Threshold>150</Threshold>
		///				<Threshold>200</Threshold>
		///			</StormsCriteria>
		///		</Night>
		/// </XmlStormsCriteria></code>
		/// </param>
		public H24StormsCriteria(XmlElement xmlElement)
		{
			// Only direct children named Day and Night are looked up. Both are required.
			XmlNode dayNode = xmlElement.SelectSingleNode("Day");
			XmlNode nightNode = xmlElement.SelectSingleNode("Night");

			if (dayNode != null && nightNode != null)
			{
				day = new TimeOfDayCriteria((XmlElement)dayNode);
				night = new TimeOfDayCriteria((XmlElement)nightNode);
			}
			else
			{
				throw new ArgumentException("XmlElement");
			}
		}

		/// <summary>
		/// Критерии для дневного времени.
		/// </summary>
		public TimeOfDayCriteria Day { get { return day; } }
		/// <summary>
		/// Критерии для ночного времени.
		/// </summary>
		public TimeOfDayCriteria Night { get { return night; } }

		public double? Apply(double value, bool up)
		{
			// Uses local machine time, so changing the clock or time zone switches the active set.
			return GetCriteria(DateTime.Now).Apply(value, up);
		}

		/// <summary>
		/// Получение критерия используемого для конкретного времени суток.
		/// </summary>
		/// <param name="time">Время, для которого запрашивается критерий</param>
		/// <returns></returns>
		private IStormsCriteria GetCriteria(DateTime time)
		{
			TimeSpan tod = time.TimeOfDay;

			// Day lies inside one calendar day. For example, 06:00 to 22:00 is day and the rest is
			// night.
			if (day.Start < night.Start)
			{
				return (tod >= day.Start && tod < night.Start) ? day : night;
			}
			else
			{
				// Day wraps past midnight. For example, day at 22:00 and night at 06:00 makes
				// 22:00 to 06:00 day. Equal starts always choose day.
				return (tod >= day.Start || tod < night.Start) ? day : night;
			}
		}

		/// <summary>
		/// Добавление XML данных.
		/// </summary>
		/// <param name="xmlElement">XML документ в котором добавляется данные.</param>
		/// Формат: <br/>
		/// <XmlStormsCriteria>
		///		<Day>
		///			<Criteria>
		///				<Threshold>-300</Threshold><br/>
		///				<Threshold>200</Threshold><br/>
		///				<Threshold>300</Threshold><br/>
		///			</Criteria>
		///		</Day>
		///		<Night>
		///			<Criteria>
		///				<Threshold>-100</Threshold><br/>
		///				<Threshold>200</Threshold><br/>
		///				<Threshold>300</Threshold><br/>
		///			</Criteria>
		///		</Night>
		/// </XmlStormsCriteria>
		public XmlElement FillXmlElement(XmlElement xmlElement)
		{
			if (xmlElement != null)
			{
				// Each set writes its "time" attribute and thresholds into its own Day or Night
				// element.
				xmlElement.AppendChild(day.FillXmlElement(xmlElement.OwnerDocument.CreateElement("Day")));
				xmlElement.AppendChild(night.FillXmlElement(xmlElement.OwnerDocument.CreateElement("Night")));

			}
			return xmlElement;
		}

		public override string ToString()
		{
			return String.Format("Day: {0}, Night: {1}", day.Start, night.Start);
		}
	}
}
