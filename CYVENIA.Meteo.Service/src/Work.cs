/*
 * Defines Measuring-derived values for radiation, sunshine, temperature, visibility and wind, plus
 * a transmissometer hierarchy that collects Visibility readings. Transmissometer adds a short-term
 * smoothed value and an average over the readings its base instrument keeps. SF01 and SL03 decode
 * ASCII device packets into a Visibility, pass it to that Readin, and record device state and
 * temperature. SF01 also keeps the base ranges and coefficients its recalibration packet needs.
 * Wind stores direction as both angle and unit vector.
 */
using System;

namespace CYVENIA.Meteo.Service
{
	public class Sunlight : Measuring
	{
		private double radiation;

		public double Radiation
		{
			get { return radiation; }
		}

		public double RadiationK
		{
			get { return radiation / 3.6; }
		}

		internal Sunlight(double radiation)
		{
			this.radiation = radiation;
		}

		internal Sunlight(double radiation, DateTime time) : base(time)
		{
			this.radiation = radiation;
		}

		public override string ToString()
		{
			return string.Format("Radiation: {0}", radiation.GetString("f3", 6));
		}
	}

	public class Sunshining : Measuring
	{
		protected bool shining;

		public bool Shines
		{
			get { return shining; }
			set { shining = value; }
		}

		private DateTime? _dateTime;

		/// <summary>
		/// Without an explicit time, the value is recomputed from the base Time on every read
		/// through DataElement.TrueTimeCalculation; otherwise the time given to the constructor is
		/// returned.
		/// </summary>
		public DateTime TrueTime { get => !_dateTime.HasValue ? DataElement.TrueTimeCalculation(false, Time) : _dateTime.Value; }

		public Sunshining(bool shining)
		{
			this.shining = shining;
		}

		public Sunshining(bool shining, DateTime dateTime) : this(shining)
		{
			_dateTime = dateTime;
		}

		public override string ToString()
		{
			return string.Format("Солнце: {0}", shining ? "есть" : "нет");
		}
	}

	public class Temperature : Measuring
	{
		private readonly double celsius;

		public double Celsius
		{
			get { return celsius; }
		}

		public double Fahrenheit
		{
			get { return 1.8 * celsius + 32.0; }
		}

		public double Kelvin
		{
			get { return celsius + 273.15; }
		}

		internal Temperature(double celsius)
		{
			this.celsius = celsius;
		}

		public Temperature Dewpoint(Humidity humidity)
		{
			// The dew point comes from this temperature and the relative humidity; the new
			// Temperature is built without a time.
			return new Temperature(Calculations.Dewpoint(celsius, humidity.Relative));
		}

		public override string ToString()
		{
			return string.Format("Celsius: {0}", celsius.GetString("f1", 5));
		}
	}

	public class Transmissometer : Instrument<Visibility>
	{
		private Visibility smoothed;

		public Visibility Smoothed
		{
			get { return smoothed; }
		}

		public Visibility Averaged
		{
			get
			{
				// measurings and period come from the base instrument; with no readings or a
				// period of 0 the latest Measuring is returned instead of a mean.
				if (measurings.Count == 0 || period == 0) return Measuring;
				else
				{
					double result = 0;
					foreach (var m in measurings) result += m.MVR;
					return new Visibility(result / measurings.Count);
				}
			}
		}

		public Transmissometer()
		{
		}

		public Transmissometer(Transmissometer transmissometer) : base(transmissometer)
		{
			if (transmissometer.smoothed != null) smoothed = new Visibility(transmissometer.smoothed.MVR);
		}

		public override void Readin(Visibility measuring)
		{
			// The first reading, or one 5 minutes or more after the smoothed value, replaces it; a
			// closer one is averaged with it: 1000 then 2000 gives 1500, then 1600 gives 1550. The
			// average is built without the reading's time.
			if (smoothed != null && (measuring.Time - smoothed.Time).TotalMinutes < 5)
				smoothed = new Visibility((smoothed.MVR + measuring.MVR) / 2.0);
			else smoothed = measuring;
			base.Readin(measuring);
		}

		public override void GetInstrumentData(InstrimentInfo info)
		{
			info.AddValue("Visibility", Measuring.MVR);
		}
	}

	public class SF01 : Transmissometer
	{
		[Flags]
		public enum State
		{
			Correct = 0,
			Unsealed = 1,
			NecessaryAdjustment = 2,
			FaultyLamp = 4,
			FaultyPowerSupplyLamp = 8
		}

		/// <summary>
		/// The high byte holds the long base length and the low byte the near base length: N25L100
		/// is 0x6419, so 100 and 25; L100 alone has a near base of 0.
		/// </summary>
		public enum Base
		{
			L25 = 0x1900,
			L50 = 0x3200,
			L100 = 0x6400,
			L200 = 0xC800,
			N25L100 = L100 | 25,
			N25L200 = L200 | 25,
			N50L100 = L100 | 50,
			N50L200 = L200 | 50,
			N100L200 = L200 | 100
		}

		private State? state;
		private Base base_value = Base.L100;
		private int? long_base_range = null, near_base_range = null;
		private double? temperature = null, long_base_coefficient = null, near_base_coefficient = null;

		public SF01(Base BaseValue)
		{
			base_value = BaseValue;
			period = 2;
		}

		public SF01(Transmissometer transmissometer, Base BaseValue) : base(transmissometer)
		{
			base_value = BaseValue;
		}

		public State? DeviceState
		{
			get { return state; }
		}

		public int? NearBase
		{
			get { return near_base_range; }
		}

		public int? LongBase
		{
			get { return long_base_range; }
		}

		public double? NBCoefficient
		{
			get { return near_base_coefficient; }
		}

		public double? LBCoefficient
		{
			get { return long_base_coefficient; }
		}

		public double? Temperature
		{
			get { return temperature; }
		}

		public Base BaseValue
		{
			get { return base_value; }
			set { base_value = value; }
		}

		/// <summary>
		/// Expects ASCII: byte 0 '1', byte 1 a status digit, byte 2 a range selector,
		/// five-character ranges at 3 (long) and 8 (near); packets of 27 bytes or more add
		/// temperature at 13 and coefficients at 17 and 22.
		/// </summary>
		public void Readin(byte[] packet)
		{
			if (packet == null) throw new ArgumentNullException();
			if (packet.Length < 13) throw new ArgumentOutOfRangeException();
			var bytes = new byte[packet.Length];
			Array.Copy(packet, bytes, bytes.Length);
			if (bytes[0] == '1')
			{
				state = GetStatus(bytes[1]);
				long_base_range = GetRange(packet, 3);
				near_base_range = GetRange(packet, 8);
				// Bit 0 of byte 2 picks the long base range, so '1' (0x31) selects it and '0'
				// (0x30) the near base range.
				var range = (bytes[2] & 0x1) > 0 ? long_base_range.Value : near_base_range.Value;
				// Cleared on every packet so a short packet does not keep values from an earlier
				// long one.
				long_base_coefficient = null;
				near_base_coefficient = null;
				temperature = null;
				// Temperature and both coefficients are present only in packets of 27 bytes or
				// more.
				if (packet.Length > 26)
				{
					temperature = Custom.GetDouble(packet, 13, 4, 1);
					long_base_coefficient = Custom.GetDouble(packet, 17, 5, 4);
					near_base_coefficient = Custom.GetDouble(packet, 22, 5, 4);
				}
				// Goes through Transmissometer.Readin(Visibility), which updates the smoothed
				// value before passing the reading on.
				Readin(new Visibility(range));
			}
			else throw new ArgumentOtherDeviceException();
		}

		private static State GetStatus(int s)
		{
			switch(s)
			{
				case '0': return State.Correct;
				case '1': return State.Unsealed;
				case '2': return State.NecessaryAdjustment;
				case '3': return State.Unsealed | State.NecessaryAdjustment;
				case '4': return State.FaultyLamp;
				case '5': return State.Unsealed | State.FaultyLamp;
				case '7': return State.FaultyPowerSupplyLamp;
				// Unlisted characters such as '6' are cast from their byte value, so '6' becomes
				// State 54.
				default: return (State)s;
			}
		}

		private static int GetRange(byte[] packet, int index)
		{
			var s = System.Text.Encoding.Default.GetString(packet, index, 5);
			// Five underscores or dashes mean no value and become 0, which GetInstrumentData
			// reports as n/a; other non-numeric text makes Convert.ToInt32 throw FormatException.
			if (s == "_____" || s == "-----") return 0;
			else return Convert.ToInt32(s);
		}

		public override void GetInstrumentData(InstrimentInfo info)
		{
			base.GetInstrumentData(info);
			if (near_base_range != null)
			{
				if (near_base_range > 0) info.AddValue("Near Base", near_base_range.Value);
				else info.AddValue("Near Base", "n/a");
			}
			if (long_base_range != null)
			{
				if (long_base_range > 0) info.AddValue("Long Base", long_base_range.Value);
				else info.AddValue("Long Base", "n/a");
			}
			if (state != null) info.AddValue("State", state);
			if (near_base_coefficient != null) info.AddValue("Near Base Coefficient", (double)near_base_coefficient);
			if (long_base_coefficient != null) info.AddValue("Long Base Coefficient", (double)long_base_coefficient);
		}

		public byte[] GetRecalibrationPacket(int correction)
		{
			// A correction of 0 or less builds the neutral packet '1' followed by 10000 twice, a
			// factor of 1.0000 for each base.
			if (correction <= 0)
			{
				return Custom.Concat(new byte[] { (byte)'1' },
					new byte[] { (byte)'1', (byte)'0', (byte)'0', (byte)'0', (byte)'0' },
					new byte[] { (byte)'1', (byte)'0', (byte)'0', (byte)'0', (byte)'0' });
			}
			else
			{
				// Needs the last packet to have been 27 bytes or more, since shorter packets clear
				// both coefficients.
				if (long_base_coefficient == null || near_base_coefficient == null ||
					long_base_range == null || near_base_range == null)
					throw new ArgumentNullException("Агрегат не в режиме настройки", new Exception());
				// A zero near length, as for L100, makes that factor 1.
				var longXf = GetXf((int)base_value >> 8, (double)long_base_coefficient, (int)long_base_range, correction);
				var nearXf = GetXf((int)base_value & 0xFF, (double)near_base_coefficient, (int)near_base_range, correction);
				return Custom.Concat(new byte[]{ (byte)'1' },
					ConvertXf(longXf), ConvertXf(nearXf));
			}
		}

		private static double GetXf(int basevalue, double coefficient, int visibility, int correction)
		{
			if (basevalue > 0)
			{
				// Both terms are 0.05 raised to base/range; with base 100, range 1000 and
				// correction 800, Xf is 0.05^(0.125−0.1) ≈ 0.928 times the coefficient.
				var vis = Math.Pow(10, basevalue * Math.Log10(0.05) / Convert.ToDouble(visibility));
				var cor = Math.Pow(10, basevalue * Math.Log10(0.05) / Convert.ToDouble(correction));
				var Xf = (cor / vis) * coefficient;
				// The factor must lie strictly between 0.8 and 1.2; a stored range of 0 makes vis
				// 0 and Xf infinite or NaN, which also throws.
				if (Xf > 0.8 && Xf < 1.2) return Xf;
				else throw new ArgumentOutOfRangeException("Отклонение КПД превышает 20%", new Exception());
			}
			return 1;
		}

		private static byte[] ConvertXf(double Xf)
		{
			// Four decimals with whichever separator is used removed, so 0.9278 becomes 09278 and
			// 1.05 becomes 10500, five digits for any accepted factor.
			var result = Xf.ToString("F4").Replace(",", "").Replace(".", "");
			return System.Text.Encoding.Default.GetBytes(result);
		}
	}

	public sealed class SL03 : Transmissometer
	{
		[Flags]
		public enum State
		{
			Correct = 0,
			Unsealed = 1,
			NecessaryAdjustment = 2,
			FaultyLamp = 4,
			FaultyPowerSupplyLamp = 8
		}

		private State? state;
		private double? temperature = null;

		public SL03()
		{
		}

		public SL03(Transmissometer transmissometer) : base(transmissometer)
		{
		}

		public State? DeviceState
		{
			get { return state; }
		}

		public double? Temperature
		{
			get { return temperature; }
		}

		public void Readin(byte[] packet)
		{
			if (packet == null) throw new ArgumentNullException();
			var bytes = new byte[packet.Length];
			Array.Copy(packet, bytes, bytes.Length);
			// Reads bytes[0] before any length check, so an empty packet throws
			// IndexOutOfRangeException.
			if (bytes[0] == 'd')
			{
				if (packet.Length < 11) throw new ArgumentOutOfRangeException();
				state = GetStatus(bytes[1]);
				var range = GetInteger(packet, 3, 5);
				temperature = Custom.GetDouble(packet, 8, 3, 1);
				Readin(new Visibility(range));
			}
			else if (bytes[0] == '1')
			{
				if (packet.Length < 13) throw new ArgumentOutOfRangeException();
				state = GetStatus(bytes[1]);
				var nb = GetInteger(packet, 3, 5);
				var fb = GetInteger(packet, 8, 5);
				// Here a set bit 0 picks the range at byte 3 and a clear bit the one at 8;
				// temperature keeps its previous value in this format.
				var range = (bytes[2] & 0x1) > 0 ? nb : fb;
				Readin(new Visibility(range));
			}
			else throw new ArgumentOtherDeviceException();
		}

		private static State GetStatus(int s)
		{
			switch(s)
			{
				case '0': return State.Correct;
				case '1': return State.Unsealed;
				case '2': return State.NecessaryAdjustment;
				case '3': return State.Unsealed | State.NecessaryAdjustment;
				case '4': return State.FaultyLamp;
				case '5': return State.Unsealed | State.FaultyLamp;
				case '7': return State.FaultyPowerSupplyLamp;
				default: return (State)s;
			}
		}

		private static int GetInteger(byte[] packet, int index, int count)
		{
			var s = System.Text.Encoding.Default.GetString(packet, index, count);
			if (s == "_____" || s == "-----") return 0;
			else return Convert.ToInt32(s);
		}

		public override void GetInstrumentData(InstrimentInfo info)
		{
			base.GetInstrumentData(info);
			if (state != null) info.AddValue("State", state);
		}
	}

	public class Visibility : Measuring
	{
		protected double range;

		public double MVR
		{
			get { return range; }
		}

		public int RoundingIAW824
		{
			get
			{
				var dRange = Convert.ToInt32(range);
				// Rounds down to steps of 50 below 800, 100 below 5000 and 1000 above: 777 gives
				// 750, 1234 gives 1200, 7654 gives 7000.
				if (dRange < 800) return dRange - dRange % 50;
				else if (dRange < 5000) return dRange - dRange % 100;
				else return dRange - dRange % 1000;
			}
		}

		public int RVR(double background)
		{
			return RVR(background, 1000);
		}

		public int RVR(double background, double intensity)
		{
			if (background < 1) throw new ArgumentOutOfRangeException("Luminance");
			var B = Math.Pow(10, 0.887 * Math.Log10(background) - 6.95);
			var I = intensity;
			var Q = Math.Log(0.05);
			var M = MVR;
			// Q is ln 0.05; an MVR of 0 makes this estimate NaN, which fails the comparison below,
			// so 0 is returned.
			var rvr = M / Q * Math.Log(M * M * B / I);
			if (rvr > MVR)
			{
				for (int i = 0; i < 10; i++)
				{
					// Ten fixed-point steps refine the estimate with MVR held constant;
					// Convert.ToInt32 then rounds to nearest, while the fallback below truncates.
					rvr = MVR / Q * Math.Log(rvr * rvr * B / I);
				}
				return Convert.ToInt32(rvr);
			}
			return (int)MVR;
		}

		internal Visibility(double range)
		{
			this.range = range;
		}

		public override string ToString()
		{
			return string.Format("Visibility: {0}", ((int)range).GetString(5));
		}
	}

	public class Wind : Measuring
	{
		private Vector direction;
		private double metres_per_second;
		private double radians;

		internal Vector Vector
		{
			get { return direction; }
		}

		public double Direction
		{
			get { return radians * 180 / Math.PI; }
		}

		public double Speed
		{
			get { return metres_per_second; }
		}

		public double Knots
		{
			get { return 1.945 * metres_per_second; }
		}

		internal Wind(double direction, double speed)
		{
			// The remainder keeps the sign of the input, so -90 stays -π/2 and Direction reports
			// -90 rather than 270.
			radians = ((direction * Math.PI / 180) % (2 * Math.PI));
			this.direction = new Vector(Math.Cos(radians), Math.Sin(radians));
			this.metres_per_second = speed;
		}

		internal Wind(Vector direction, double speed)
		{
			this.direction = direction;
			metres_per_second = speed;
			radians = Math.Atan2(direction.Y, direction.X);
			// Atan2 returns (-π, π], so negative angles are moved into [0, 2π): the vector (0, -1)
			// gives 270.
			radians = radians < 0 ? radians + 2 * Math.PI : radians;
		}

		public override string ToString()
		{
			return string.Format("Speed: {0}, Angle: {1}", Speed.GetString("f1", 4), Direction.GetString("f1", 5));
		}

		public static double Average(double a, double b)
		{
			// Angles more than 180 apart get 360 added before halving, so the mean lies on the
			// shorter arc: 350 and 10 give 720/2 % 360 = 0.
			return ((Math.Abs((a - b)) > 180 ? (a + b + 360) : (a + b)) / 2) % 360;
		}

		public static Wind Average(Wind a, Wind b)
		{
			if (a == null) throw new ArgumentNullException("Wind A");
			if (b == null) throw new ArgumentNullException("Wind B");
			// Direction and speed are averaged separately, not as vectors, so opposite winds of
			// equal speed keep that speed.
			var dir = Average(a.Direction, b.Direction);
			var speed = 0.5 * (a.Speed + b.Speed);
			return new Wind(dir, speed);
		}

		public static double Difference(double a, double b)
		{
			var result = (b - a);
			// The signed change from a to b wraps into [-180, 180]: 350 to 10 gives -340 + 360 =
			// 20.
			if (result > 180) result -= 360;
			if (result < -180) result += 360;
			return result;
		}

		public static Wind Difference(Wind a, Wind b)
		{
			if (a == null) throw new ArgumentNullException("Wind A");
			if (b == null) throw new ArgumentNullException("Wind B");
			var dir = Difference(a.Direction, b.Direction);
			var speed = Math.Abs(b.Speed - a.Speed);
			return new Wind(dir, speed);
		}

		public static Wind Max(Wind a, Wind b)
		{
			if (a == null) throw new ArgumentNullException("Wind A");
			if (b == null) throw new ArgumentNullException("Wind B");
			return a.Speed > b.Speed ? a : b;
		}
	}
}
