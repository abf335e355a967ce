/*
 * Decodes rain-gauge packets into precipitation and a device state. Readin checks the length and
 * first byte, takes a two-bit status from byte 1, two temperatures from bytes 2-9 and a mass count
 * from bytes 10-15. It converts the mass to millimetres and passes the result to the pluviograph
 * base. The state is a flags value: TimeOutState adds to it, SetTempData replaces it, and
 * GetStatus and GetStatusRu turn it into text for GetInstrumentData.
 */
namespace CYVENIA.Meteo.Service
{
	public class SF11 : Pluviograph
	{
        double temperature_1, temperature_2;
        State device_state = State.Correct;

		public SF11(){}
		public SF11(Pluviograph pluviometer) : base(pluviometer){}

        public double T1 { get { return temperature_1; } }
        public double T2 { get { return temperature_2; } }

        public void Readin(byte[] packet)
        {
            if (packet == null)
                throw new System.ArgumentNullException();
            // Packets shorter than 16 bytes are rejected because the mass field ends at byte 15.
            if (packet.Length < 16)
                throw new System.ArgumentOutOfRangeException();

            byte[] dp = new byte[packet.Length];
            System.Array.Copy(packet, dp, dp.Length);

            if (dp[0] == 0x62)
            {
                device_state = GetStatus(dp[1]);
                temperature_1 = Custom.GetDouble(packet, 2, 4, 1);
                temperature_2 = Custom.GetDouble(packet, 6, 4, 1);
                int mass_int = Custom.GetInteger(packet, 10, 6);
                // The mass count is divided by 2000 to give millimetres; e.g. 5000 gives 2.5 mm.
                double millimetres = mass_int / 2000.0;
                Precipitation precipitation = new Precipitation(millimetres);
                switch (device_state)
                {
                    case State.Correct:
                        base.Readin(precipitation);
                        break;
                    default:
                        base.Readin(precipitation);
                        break;
                }
            }
            else
            {
                string packetAsString = "";
                // The rejected packet is shown in the exception message as space-separated hex
                // bytes.
                foreach (byte b in dp) packetAsString += " " + b.ToString("X2");
                throw new ArgumentOtherDeviceException("The packet is not appropriate. -->" + packetAsString);
            }
        }

        public State DeviceState
        {
            get { return device_state; }
        }

        static State GetStatus(byte s)
        {
            // Only the low two bits are kept, so a packet can set OutOfTemperatureRange and
            // NegativeMass but never TimeOut; e.g. 0x13 gives 3, meaning both flags.
            return (State)(s & 3);
        }

        /// <summary>
        /// Отметить датчик с таймаутом
        /// </summary>
        public void TimeOutState()
        {
            SetTimeOutPrecipitation();
            // TimeOut is OR-ed into the existing flags, which stay set until the next packet
            // assigns a fresh state.
            device_state |= State.TimeOut;
        }

        public void SetTempData(double milimetry, double temperature, State dState)
        {
            this.SetPrecipitation(milimetry);
            this.temperature_1 = temperature;
            // The given state replaces the current one, including any TimeOut flag.
            this.device_state = dState;
        }

        /// <summary>
        /// Получение кодов состояний SF11.
        /// </summary>
        /// <param name="s">Код состояния, полученный с датчика</param>
        /// <returns>Строка кода состояния</returns>
        public static string GetStatus(State s)
        {
            string Str = "";
            // Correct is reported only when none of the three known flags is set; any other bits
            // are ignored.
            if ((s & (State.OutOfTemperatureRange | State.NegativeMass | State.TimeOut)) == 0)  Str = "Correct";
            else
            {
                if ((s & State.OutOfTemperatureRange) != 0) Str += "OutOfTemperatureRange";			// Отсутствие тары
                if ((s & State.NegativeMass) != 0)			Str += " NegativeMass";					// Отрицательное значение массы
                if ((s & State.TimeOut) != 0)				Str += " TimeOut";
            }
            // Trim removes the leading space left when the first appended flag is not
            // OutOfTemperatureRange; e.g. NegativeMass plus TimeOut gives "NegativeMass TimeOut".
            return Str.Trim();
        }
        /// <summary>
        /// Получение кодов состояний SF11.
        /// </summary>
        /// <param name="s">Код состояния, полученный с датчика</param>
        /// <returns>Строка кода состояния на Русском языке</returns>
        public static string GetStatusRu(State s)
        {
            string Str = "";
            if ((s & (State.OutOfTemperatureRange | State.NegativeMass | State.TimeOut)) == 0) Str = "Исправен.";
            else
            {
                if ((s & State.OutOfTemperatureRange) != 0) Str += "Отсутствие тары";				
                if ((s & State.NegativeMass) != 0) Str += " Отрицательное значение массы";			
                if ((s & State.TimeOut) != 0) Str += " TimeOut";
            }
            return Str.Trim();
        }


        public override void GetInstrumentData(InstrimentInfo info)
		{
            base.GetInstrumentData(info);
            info.AddValue("Temperature", temperature_1);

      		info.AddValue("State", GetStatus(device_state & (State.OutOfTemperatureRange|State.NegativeMass|State.TimeOut)));
		}

		// Коды состояний.
		[System.Flags]
		public enum State
		{
			Correct=0,
			OutOfTemperatureRange=1,
			NegativeMass=2,
			/// <summary>
			/// TimeOut lies outside the two bits decoded from packets, so it comes only from
			/// TimeOutState or SetTempData.
			/// </summary>
			TimeOut=16
		}
	}
}
