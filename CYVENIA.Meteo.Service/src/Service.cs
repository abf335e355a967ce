/*
 * Holds the site settings and solar-time arithmetic shared by every reading, parses one device's
 * text packets into readings, and wraps a station device that records data and checks storm
 * criteria. DataElement keeps latitude, longitude and the UTC mode in static fields.
 * BasisTimeCalculation fills DeltaTime and BasisSunAngle at most once per day of year, and
 * TrueTimeCalculation and SinhCalculation read them right after calling it. D6448.Parse checks a
 * packet's length and first byte, then builds an Argument from fixed byte ranges. DevicePresenter
 * hooks the link's PacketReceived in its constructor, keeps the recorder path in step with its
 * name, and starts chart and report programs on that path.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Xml;
using CYVENIA.Communication;

namespace CYVENIA.Meteo.Service
{
	public abstract class DataElement : ParseOutcome
	{
		/// <summary>
		/// When true, the times passed to the sun calculations are used as they stand; when false,
		/// they are converted to UTC and the local zone offset enters the longitude shift.
		/// </summary>
		static bool checkUtc = true;

		static decimal latitude = 53.90M;

		static decimal longitude = 27.57M;

		public static string Country
		{
			get { return country; }
			set { country = value; }
		}
		public static decimal Latitude
		{
			get { return latitude; }
			set { latitude = value; }
		}
		public static decimal Longitude
		{
			get { return longitude; }
			set { longitude = value; }
		}
		public static bool CheckUTC
		{
			get { return checkUtc; }
			set { checkUtc = value; }
		}
		public static string Actindex
		{
			get { return actindex; }
			set { actindex = value; }
		}
		/// <summary>
		/// Day of year of the last full calculation. A call for the same day number skips the work
		/// unless need_calc is set, even if the year differs.
		/// </summary>
		static int Prev_DayOfYear = 0;
		static string country = null;
		/// <summary>
		/// The creation moment, unless the DateTime constructor supplies a time.
		/// </summary>
		readonly DateTime time = DateTime.Now;

		public DateTime Time => time;
		public DateTime UtsTime => time.ToUniversalTime();
		
		/// <summary>
		/// Both are set by BasisTimeCalculation and read by the two public calculations. DeltaTime
		/// is the offset in whole seconds from clock time to true solar time, and BasisSunAngle is
		/// the solar declination in radians.
		/// </summary>
		static int DeltaTime;
		static double BasisSunAngle;
		public static DateTime TrueTimeCalculation(bool need_calc, DateTime Inp_Time)
		{
			Inp_Time = Inp_Time.ToUniversalTime();
			BasisTimeCalculation(need_calc, Inp_Time);
			// A TimeSpan tick is 100 ns, so seconds times 10,000,000 gives ticks. Both branches
			// move the time by DeltaTime, forward when it is positive and back when it is
			// negative.
			return (DeltaTime < 0) ? Inp_Time.Subtract(new TimeSpan((long)(-DeltaTime * 10000000.0))) : Inp_Time.Add(new TimeSpan((long)(DeltaTime * 10000000.0)));
		}
		static string actindex = "M05";
		public static double SinhCalculation(bool need_calc, DateTime Inp_Time)
		{
			BasisTimeCalculation(need_calc, Inp_Time);
 			// Shifts the time by its own offset from UTC; for a value already of UTC kind the
 			// difference is zero.
 			if (checkUtc)
			{
				Inp_Time = Inp_Time.Add(Inp_Time - Inp_Time.ToUniversalTime());
			}
			// Sine of the sun's elevation: sin(lat)·sin(decl) + cos(lat)·cos(decl)·cos(hour
			// angle). The hour angle is π·(seconds of day + DeltaTime − 43200)/43200, so it is
			// zero at solar noon; at 12:00 with DeltaTime −600 it is about −0.0436 rad.
			return Math.Sin(Math.PI * ((double)latitude / 180.0)) * Math.Sin(BasisSunAngle) + Math.Cos(Math.PI * ((double)latitude / 180.0)) * Math.Cos(BasisSunAngle) * Math.Cos((Math.PI * ((int)Inp_Time.TimeOfDay.TotalSeconds + DeltaTime - 43200) / 43200.0));
		}

		static void BasisTimeCalculation(bool need_calc, DateTime Inp_Time)
		{
			DateTime time = checkUtc ? Inp_Time : Inp_Time.ToUniversalTime();
			if (time.DayOfYear == Prev_DayOfYear && !need_calc) return;
			int year = time.Year;
			int leapDay = DateTime.IsLeapYear(year) ? 1 : 0;
			// Year angle in radians; day 183 of a 365-day year gives 2π·183/365 ≈ 3.150.
			double B = 2 * Math.PI * time.DayOfYear / (365 + leapDay);

			// A negative hour difference from crossing midnight is wrapped by adding 24. At UTC+3,
			// local 01:00 against UTC 22:00 gives −21, then 3, and subtracting 180 minutes turns
			// 110.28 into −69.72.
			int zoneHours = checkUtc ? 0 : (Inp_Time.Hour - time.Hour);
			double longitudeShift =(4 * (double)longitude - ((zoneHours < 0) ? (24 + zoneHours) : zoneHours) * 60);

			// equationOfTime and longitudeShift are in minutes, and DeltaTime is in seconds. Each degree
			// of longitude adds 4 minutes, so 27.57 gives 110.28 minutes.
			double equationOfTime = 0.0172 + 0.4281 * Math.Cos(B) - 7.3515 * Math.Sin(B) - 3.3495 * Math.Cos(2 * B) - 9.3619 * Math.Sin(2 * B);
			BasisSunAngle = 0.006918 - 0.399912 * Math.Cos(B) + 0.070257 * Math.Sin(B) - 0.006758 * Math.Cos(2 * B) + 0.000908 * Math.Sin(2 * B);
			// Truncated toward zero: −69.72 plus an equation of time of 3.5 minutes is −66.22
			// minutes, or −3973 seconds.
			DeltaTime = (int)(60 * (equationOfTime + longitudeShift));
			// Recorded last, so the day check above skips only after a full calculation has
			// finished.
			Prev_DayOfYear = time.DayOfYear;
		}
		public override string ToString()
		{
			return string.Format("Time: '{0}'", time.ToString("dd.MM.yyyy HH:mm:ss"));
		}
		protected DataElement()
		{
		}
		protected DataElement(DateTime time)
		{
			this.time = time;
		}
	}

	/// <summary>
	/// Reads text packets that start with 'b', followed by a status character, two temperatures and
	/// a mass at fixed positions.
	/// </summary>
	public static class D6448
	{
		[Flags]
		public enum State
		{
			Correct = 0,
			OutOfTemperatureRange = 0x01,
			NegativeValueOfMass = 0x02
		}
		public sealed class Argument : Precipitation
		{
			State state;
			Temperature temperature_1;
			Temperature temperature_2;

			public State State => state;
			public Temperature T1 => temperature_1;
			public Temperature T2 => temperature_2;
			/// <summary>
			/// The base stores mass × 0.05 as millimetres, and this multiplies by 20 to get the
			/// mass back, so a parsed mass of 10 is 0.5 mm and Mass 10.
			/// </summary>
			public double Mass => millimetres * 20;

			internal Argument(State state, double temperature_1, double temperature_2, double mass)
				: base(mass * 0.05)
			{
				this.state = state;
				this.temperature_1 = new Temperature(temperature_1);
				this.temperature_2 = new Temperature(temperature_2);
			}
			public override string ToString()
			{
				return base.ToString() + string.Format(", Temperature 1: {0}, Temperature 2: {1}, Mass: {2}, State: '{3}'", Custom.GetString(temperature_1.Celsius, "f1", 5), Custom.GetString(temperature_2.Celsius, "f1", 5), Custom.GetString(Mass, "f2", 7), state);
			}
		}
		public static Measuring Parse(byte[] packet)
		{
			if (packet == null) throw new ArgumentNullException();
			// The mass field ends at byte 15, so packets shorter than 16 bytes are refused before
			// anything is read.
			if (packet.Length < 16) throw new ArgumentOutOfRangeException();

			byte[] msg = new byte[packet.Length];
			Array.Copy(packet, msg, msg.Length);

			if (msg[0] == 'b')
			{
				State status = GetStatus(msg[1]);
				double temperature_1 = Custom.GetDouble(packet, 2, 4, 1);
				double temperature_2 = Custom.GetDouble(packet, 6, 4, 1);
				double mass = Custom.GetDouble(packet, 10, 6, 2);
				return new Argument(status, temperature_1, temperature_2, mass);
			}
			else
			{
				// Any other lead byte marks the packet as coming from a different device.
				throw new ArgumentOtherDeviceException();
			}
		}
		/// <summary>
		/// '0', '1' and '2' map to the named flags. Any other byte is cast to State unchanged, so
		/// '3' becomes the number 51.
		/// </summary>
		static State GetStatus(int s)
		{
			switch (s)
			{
				case '0':
					return State.Correct;
				case '1':
					return State.OutOfTemperatureRange;
				case '2':
					return State.NegativeValueOfMass;
				default:
					return (State)s;
			}
		}
	}

	/// <summary>Объект любого прибора метеостанции</summary>
	public abstract class DevicePresenter
	{
		protected Descriptor descriptor;
		protected ILink iLink;
		protected DataRecorder recorder;
		protected string name;
		protected string text;
		/// <summary>
		/// Last criterion reported by CheckStorm. It starts null, so a first reading whose
		/// criterion is null raises no event.
		/// </summary>
		double? stormCriterion;

		protected abstract void PacketReceived(object sender, ReceiveEventArgs e);
		protected abstract H24StormsCriteria Criteria { get; set; }

		public string Name
		{
			get { return name; }
			set { SetName(value); }
		}
		public string Text => text;
		public string Path => recorder.Path;

		/// <summary>
		/// descriptor and iLink are assigned before SetName because it builds the record path from
		/// both. The handler subscribed here stays attached until Close removes it.
		/// </summary>
		public DevicePresenter(string name, ILink iLink, Descriptor descriptor)
		{
			this.descriptor = descriptor;
			this.iLink = iLink;
			this.iLink.PacketReceived += PacketReceived;
			SetName(name);
		}

		public double? ApplyStormCriteria(double value, bool up)
		{
			// Null when no criteria are loaded; CheckStorm compares that null like any other
			// criterion.
			return Criteria == null ? null : Criteria.Apply(value, up);
		}
		/// <summary>
		/// The storm event of a new reading when it reaches another criterion than the previous
		/// reading did; null when it does not, or when there is no reading.
		/// </summary>
		public StormEventArgs CheckStorm(double? value)
		{
			if (!value.HasValue) return null;
			double? criterion = ApplyStormCriteria(value.Value, true);
			if (criterion == stormCriterion) return null;
			stormCriterion = criterion;
			return new StormEventArgs(criterion);
		}
		/// <summary>
		/// Writes the criteria as a child named Criteria, the node LoadFromElement reads back.
		/// </summary>
		public virtual XmlElement FillXmlElement(XmlElement xmlElement)
		{
			if (xmlElement != null && Criteria != null)
			{
				xmlElement.AppendChild(Criteria.FillXmlElement(xmlElement.OwnerDocument.CreateElement("Criteria")));
			}
			return xmlElement;
		}
		public virtual void LoadFromElement(XmlElement xmlElement)
		{
			if (xmlElement != null)
			{
				XmlElement currentCriteria = (XmlElement)xmlElement.SelectSingleNode("Criteria");
				// Without a Criteria child, the current criteria are kept.
				if (currentCriteria != null)
				{
					Criteria = new H24StormsCriteria(currentCriteria);
				}
			}
		}
		public void Close()
		{
			if (iLink != null)
			{
				iLink.PacketReceived -= PacketReceived;
			}
		}
		public virtual void RunChartViewer(string parameter)
		{
			// The -f option and the path are quoted together, so the viewer gets them as one
			// argument; parameter is appended unquoted.
			string cmd = "\"-f " + recorder.Path + "\" " + parameter;
			Process.Start("CYVENIA.Chart.exe", cmd);
		}
		public void RunUniChartViewer(string parameter)
		{
			string cmd = string.Format("\"-f {0}\" {1}", recorder.Path, parameter);
			Process.Start("CYVENIA.UniChart.exe", cmd);
		}
		public virtual void RunDiChartViewer(string parameter)
		{
			// Both the path and the parameter are quoted here.
			string cmd = string.Format("\"{0}\" \"{1}\"", recorder.Path, parameter);
			Process.Start("CYVENIA.DiChart.exe", cmd);
		}
		public virtual void RunTriChartViewer(string parameter)
		{
			string cmd = string.Format("\"{0}\" {1}", recorder.Path, parameter);
			Process.Start("CYVENIA.TriChart.exe", cmd);
		}
		public virtual void RunReportViewer()
		{
			string cmd = string.Format("\"{0}\" \"ActinometryArchive\"", recorder.Path);
			Process.Start("UniReport.exe", cmd);
		}
		public void SuperReportViewer()
		{
			string cmd = string.Format("\"{0}\"", recorder.Path);
			Process.Start("UniReport.exe", cmd);
		}
		public void RunCriteriaDialog()
		{
			if (Criteria != null)
			{
				StormsCriteriaDialog dialog =
					new StormsCriteriaDialog(Criteria);
				dialog.Text = Text;
				// Criteria changes only when the dialog is confirmed.
				if (dialog.ShowDialog() == DialogResult.OK)
				{
					Criteria = dialog.Criteria;
				}
			}
		}
		protected void SetName(string name)
		{
			// A null or empty name falls back to the descriptor's label.
			if (name == null || !(name.Length > 0))
			{
				name = descriptor.Label;
			}
			string text = descriptor.ToString(name);
			// Colons are removed because Windows file names cannot contain them, and the slashes of
			// Linux port names are replaced so that the record folder is one folder.
			string path = string.Format("{0} - {1}", iLink, text).Replace(":", "").Replace("/", "_");
			path = System.IO.Path.Combine("DATA", path);
			// The call from the constructor creates the recorder; later renames move the existing
			// recorder to the new path.
			if (recorder == null)
			{
				recorder = new DataRecorder(path);
			}
			else
			{
				recorder.Rename(path);
			}
			// The fields change only after the recorder has taken the new path, so if Rename
			// throws, the old name and text remain.
			this.name = name;
			this.text = text;
		}
	}


}
