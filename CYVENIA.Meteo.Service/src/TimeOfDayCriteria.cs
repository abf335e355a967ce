/*
 * Storm thresholds tagged with the time of day from which they apply. The start time is given
 * directly, parsed from a string or read from a "time" attribute, and it is written back to that
 * attribute when the thresholds are serialized.
 */
using System;
using System.Xml;

namespace CYVENIA.Meteo.Service
{
	/// <summary>
	/// Критерии грозового разряда в зависимости от времени суток.
	/// </summary>
	public class TimeOfDayCriteria : StormsCriteria
	{
		private readonly TimeSpan start;

		public TimeSpan Start { get { return start; } }

		public TimeOfDayCriteria(TimeSpan time, double[] thresholds) : base(thresholds)
		{
			start = time;
		}

		public TimeOfDayCriteria(TimeSpan time, string criteria) : base(criteria)
		{
			start = time;
		}

		public TimeOfDayCriteria(XmlElement xmlElement) : base(xmlElement)
		{
			if (xmlElement == null)
			{
				throw new ArgumentNullException("XmlElement");
			}
			// A missing or unparsable "time" attribute raises ArgumentException.
			if (!TimeSpan.TryParse(xmlElement.GetAttribute("time"), out start))
			{
				throw new ArgumentException("XmlElement");
			}
		}

		public TimeOfDayCriteria(string time, string criteria) : base(criteria)
		{
			if (time == null)
			{
				throw new ArgumentNullException("time");
			}
			if (!TimeSpan.TryParse(time, out start))
			{
				throw new ArgumentException("time");
			}
		}

		public override XmlElement FillXmlElement(XmlElement xmlElement)
		{
			// The attribute is set before the base appends its Threshold children, so the output
			// can be read back by the XML constructor.
			if (xmlElement != null)
				xmlElement.SetAttribute("time", start.ToString());
			return base.FillXmlElement(xmlElement);
		}

		public override string ToString()
		{
			return String.Format("Start: '{0}', {1}", start, base.ToString());
		}
	}
}
