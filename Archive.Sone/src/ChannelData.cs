/*
 * An immutable single reading of one channel: its time, radiation value and voltage, as stored by
 * ArchiveFile.Add.
 */
namespace Archive.Sone
{
    public class ChannelData
    {
        public System.DateTime Date { get; private set; }
        public double Radiation { get; private set; }
        public double Voltage { get; private set; }

        public ChannelData(System.DateTime date, double radiation, double voltage)
        {
            Date = date;
            Radiation = radiation;
            Voltage = voltage;
        }
    }
}
