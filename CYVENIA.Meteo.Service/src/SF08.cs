/*
 * Decodes pyranometer packets into radiation readings. The byte-array Readin checks the first
 * byte, takes a temperature from the trailing bytes and picks a millivolt field by subchannel or
 * packet length. It passes that field to the virtual millivolt Readin, which records the raw value
 * and stores (mV - offset) / coefficient as a Sunlight measuring. Subclasses override only that
 * step, so they share the packet parsing.
 */
using System;

namespace CYVENIA.Meteo.Service
{
	/// <summary>
	/// Пиранометр SF08
	/// </summary>
	public class SF08 : Radiometer
	{
		protected double coefficient = 1;
		protected double offset = 0;
		protected double mV;
        protected Temperature temperature;
        protected int subchannel = 0;

		public double Coefficient
		{
			get { return coefficient; }
			set { coefficient = value; }
		}
		public double Offset
		{
			get { return offset; }
			set { offset = value; }
		}
		public double Millivolt { get { return mV; } }
        public Temperature Temperature { get { return temperature; } }
        public int Subchannel { get { return subchannel; } }

		public SF08(double coefficient, double offset, int subchannel)
        {
            SetParameters(coefficient, offset, subchannel);
        }

		public SF08(Radiometer radiometer, double coefficient, double offset, int subchannel) 
            : base(radiometer)
		{
            SetParameters(coefficient, offset, subchannel);
		}
        
        /// <summary>
        /// The two-argument forms use subchannel 0, while SF06 and SF12 default to 1.
        /// </summary>
        public SF08(double coefficient, double offset) : this(coefficient, offset, 0) {}

        public SF08(Radiometer radiometer, double coefficient, double offset) : this(radiometer, coefficient, offset, 0) {}

        private void SetParameters(double coefficient, double offset, int subchannel)
        {
            this.coefficient = coefficient;
            this.offset = offset;
            this.subchannel = subchannel;
        }

        public void Readin(byte[] packet)
        {
            byte[] dp = new byte[packet.Length];
            System.Array.Copy(packet, dp, dp.Length);
            // Only three first-byte markers are accepted; any other packet is treated as coming
            // from another device.
            if (dp[0] == 0x33 || dp[0] == 0x30 || dp[0] == 115)
            {
                // Temperature is always read from the final three bytes, whatever the subchannel.
                temperature = new Temperature(Custom.GetDouble(dp, dp.Length-3, 3));
                if (subchannel > 0)
                {
                    // A subchannel field is 6 bytes at 3 + 6 * subchannel, followed by 3 more
                    // bytes; e.g. subchannel 1 reads bytes 9-14 and needs at least 18 bytes.
                    int end = 3 + 6 * subchannel + 6 + 3;
                    if (dp.Length < end)
                    {
                        throw new ArgumentOtherDeviceException();
                    }
                    this.Readin(Custom.GetDouble(dp, 3 + 6 * subchannel, 6, 3));
                }
                else
                {
                    // With subchannel 0, packets over 11 bytes carry a 6-byte field at offset 3.
                    // Shorter ones carry a 5-byte magnitude whose sign comes from byte 1.
                    if (dp.Length > 11)
                    {
                        this.Readin(Custom.GetDouble(dp, 3, 6, 3));
                    }
                    else
                    {
                        Readin(((dp[1] == 0x32) ? -1 : 1) * Custom.GetDouble(dp, 3, 5, 3));
                    }
                }
            }
            else
            {
                throw new ArgumentOtherDeviceException();
            }
        }

		public virtual void Readin(double millivolt)
		{
			// mV keeps the raw input; e.g. 12 mV with offset 2 and coefficient 5 gives radiation
			// 2. A zero coefficient gives infinity or NaN.
			base.Readin(new Sunlight(((mV = millivolt) - offset) / coefficient));
		}

		public override string ToString()
		{
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "Coefficient: {0}, Offset: {1}", coefficient, offset);
		}

		public override void GetInstrumentData(InstrimentInfo info)
		{
			base.GetInstrumentData(info);
			info.AddValue("Millivolt", System.Math.Round(mV, 3));
		}
	}
}
