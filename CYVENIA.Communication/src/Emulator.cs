/*
 * Stands in for a hub. While it is open, a timer raises the same data as a packet tagged with
 * channel 0 once every period milliseconds. Open starts the timer at once, Close stops it, and
 * disposing releases it. The write methods do nothing.
 */
namespace CYVENIA.Communication
{
    public sealed class Emulator : Hub, ILink
    {
        private System.Threading.Timer timer;
        private byte[] data;
        private int period = 1000;

        public Emulator(byte[] data, int period)
        {
            if (data == null) throw new System.ArgumentNullException("data");
            // A period of 0 is allowed: Timer.Change then fires the callback once and does not
            // repeat it.
            if (period < 0) throw new System.ArgumentOutOfRangeException("period");
            this.data = data;
            this.period = period;
            // The timer is created with no due time, so it stays idle until Open.
            timer = new System.Threading.Timer(DataReceived);
        }

        private void DataReceived(object state)
        {
            // Timer callbacks run on thread-pool threads, so subscribers receive packets on a
            // thread other than the one that called Open.
            OnPacketReceived(new Packet(data, 0));
        }

        protected override void DisposeManagedResources()
        {
            timer.Dispose();
        }

        public override void Open()
        {
            // A due time of 0 sends the first packet immediately; with a period of 1000, packets
            // follow at 0, 1 and 2 seconds, and so on.
            timer.Change(0, period);
        }

        public override void Close()
        {
            // An infinite due time stops the timer. Open can start it again.
            timer.Change(System.Threading.Timeout.Infinite, period);
        }

        // No device stands behind the emulator: whatever is written goes nowhere.
        public override void WriteBytes(byte[] data) { }
        public override void Write(byte[] data) { }
        internal override void WriteBytes(byte[] data, int channel) { }
        internal override void Write(byte[] data, int channel) { }
        public override void IWrite(byte[] data) { }

        public override string ToString()
        {
            // The data is shown as hex pairs separated by spaces; bytes 0x01 and 0xA2 give
            // "Emulator:01 A2".
            return string.Format("{0}:{1}", "Emulator", System.BitConverter.ToString(data).Replace('-', ' '));
        }

        public override string Name
        {
            get
            {
                // Only Russian gets the Russian label here, unlike Channel, which also covers
                // Belarusian and Ukrainian.
                switch (System.Threading.Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName)
                {
                    case "ru":
                        return string.Format("{0} {1}", "Эмулятор", System.BitConverter.ToString(data).Replace('-', ' '));
                    default:
                        return string.Format("{0} {1}", "Emulator", System.BitConverter.ToString(data).Replace('-', ' '));
                }
            }
        }
    }
}
