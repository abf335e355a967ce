using System;
using System.Globalization;
using System.Text;
using System.Xml;

namespace CYVENIA.Meteo.Service
{
	/// <summary>
	/// Критерии обнаружения грозы.
	/// </summary>
	public class StormsCriteria : IStormsCriteria
	{
		private readonly double[] thresholds;

		/// <summary>
		/// Массив пороговых значений.
		/// </summary>
		public double[] Thresholds { get { return thresholds; } }

		/// <summary>
		/// Конструктор критериев грозового разряда.
		/// </summary>
		/// <param name="thresholds">Пороговые значения</param>
		public StormsCriteria(double[] thresholds)
		{
			// Copied, so later changes to the caller's array do not affect it. Apply expects
			// ascending order, and this constructor does not sort.
			this.thresholds = (double[])thresholds.Clone();
		}

		/// <summary>
		/// Конструктор критериев грозового разряда.
		/// </summary>
		/// <param name="criteria">Критерии восхода и заката.</param>
		/// <exception cref="ArgumentNullException">Значения критерия равно null</exception>
		/// <exception cref="ArgumentException">Неправильный формат критерия</exception>
		/// <remarks>Возможно указать несколько критериев раздельных знаком ';'</remarks>
		public StormsCriteria(string criteria)
		{
			if (criteria == null)
			{
				throw new ArgumentNullException("criteria");
			}

			// Both ';' and spaces separate values. Empty entries are skipped, so "" gives no
			// thresholds.
			string[] values = criteria.Split(new char[]{';', ' '}, 
				StringSplitOptions.RemoveEmptyEntries);

			thresholds = new double[values.Length];

			for (int i = 0; i < values.Length; i++)
			{
				// Invariant culture is used, so the decimal point must be '.', whatever the
				// machine locale.
				if(!double.TryParse(values[i], NumberStyles.Float, 
					CultureInfo.InvariantCulture, out this.thresholds[i]))
				{
					throw new ArgumentException("criteria");
				}
			}
			// Sorting is what lets Apply scan from either end.
			Array.Sort(this.thresholds);
		}

		/// <summary>
		/// Конструктор критериев грозового разряда.
		/// </summary>
		/// <param name="xmlElement">Элемент XML документа.
		/// <code>
		/// <StormsCriteria>
		///		<Threshold>-300</Threshold>
		///		<Threshold>200</Threshold>
		///		<Threshold>300</Threshold>
		///	</StormsCriteria>
		/// </code></param>
		/// <exception cref="ArgumentNullException">xmlElement имеет значение null</exception>
		/// <exception cref="ArgumentException">Неправильный формат данных XML</exception>
		public StormsCriteria(XmlElement xmlElement)
		{
			if (xmlElement == null)
			{
				throw new ArgumentNullException("XmlElement");
			}

			// Matches Threshold elements at any depth below this element.
			XmlNodeList list = xmlElement.GetElementsByTagName("Threshold");

			this.thresholds = new double[list.Count];

			for (int i = 0; i < list.Count; i++)
			{
				if(!double.TryParse(list[i].InnerText, NumberStyles.Float, 
					CultureInfo.InvariantCulture, out this.thresholds[i]))
				{
					throw new ArgumentException("criteria");
				}
			}
			Array.Sort(thresholds);
		}

		/// <summary>
		/// Применить критерии восхода и заката.
		/// </summary>
		/// <param name="value">Значение для применения на текущих критериев.</param>
		/// <param name="up"><b>true</b> - среда переходит в состояние грозового разряда.
		/// <b>false</b> - среда переходит в состояние покоя.</param>
		/// <returns>Значение критерия.</returns>
		public double? Apply(double value, bool up)
		{
			// Thresholds -300, 200, 300 and value 250: a rise returns 200, the highest threshold
			// that is no greater than the value.
			if (up)
			{
				// Если восхождение, проверяем в убывающем порядке
				for (int i = thresholds.Length - 1; i >= 0; i--)
					if (value >= thresholds[i])
						return thresholds[i];
			}
			else
			{
				// Если закат, то применем критерии в возрастающем порядке
				for (int i = 0; i < thresholds.Length; i++)
					if (value < thresholds[i])
						return thresholds[i];
			}
			// Null when no threshold matches, and always null when there are no thresholds.
			return null;
		}

		/// <summary>
		/// Сообщение в критерии грозового разряда в формате строки.
		/// </summary>
		public string Text
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				foreach (double threshold in thresholds)
				{
					// Produces "-300; 200; 300", the same form the string constructor reads back.
					string format = (sb.Length == 0) ? "{0}" : "; {0}";
					sb.Append(String.Format(CultureInfo.InvariantCulture, format, threshold));
				}
				return sb.ToString();
			}
		}

		/// <summary>
		/// Добавление XML данных.
		/// </summary>
		/// <param name="xmlElement">XML документ в котором добавляется данные.</param>
		/// Формат: <br/>
		/// <Criteria>
		///		<Threshold>-300</Threshold><br/>
		///		<Threshold>200</Threshold><br/>
		///		<Threshold>300</Threshold><br/>
		/// </Criteria>
		/// <Criteria>
		///		<Threshold>-100</Threshold><br/>
		///		<Threshold>700</Threshold><br/>
		///		<Threshold>900</Threshold><br/>
		/// </Criteria>
		public virtual XmlElement FillXmlElement(XmlElement xmlElement)
		{
			// A null element is returned unchanged.
			if (xmlElement != null)
			{
				foreach (double threshold in thresholds)
				{
					XmlElement elem = xmlElement.OwnerDocument.CreateElement("Threshold");
					elem.InnerText = threshold.ToString(CultureInfo.InvariantCulture);  
					xmlElement.AppendChild(elem);				
				}
			}
			return xmlElement;
		}

		public override string ToString()
		{
			return String.Format("Thresholds: [{0}]", Text.Replace(';', ','));
		}
	}
}
