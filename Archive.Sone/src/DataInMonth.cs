/*
 * Holds one channel's readings for a month in a concurrent bag, together with the channel's
 * folder, month and name; ChannelDataDto is a plain holder for a name and two optional values.
 */
namespace Archive.Sone
{
    public class ChannelDataDto
    {
        public string Name { get; set; }
        public System.Nullable<double> Radiation { get; set; }
        public System.Nullable<double> Voltage { get; set; }
    }

    public class DataInMonth
    {
        private Folder _folder;
        private System.DateTime _date;
        private string _channelName;

        public System.Collections.Concurrent.ConcurrentBag<Data> Data { get; private set; }

        public Folder Folder { get { return _folder; } }
        public System.DateTime Date { get { return _date; } }
        public string ChannelName { get { return _channelName; } }

        public DataInMonth(Folder folder, System.DateTime date, string channelName)
        {
            _folder = folder;
            _date = date;
            _channelName = channelName;
            Data = new System.Collections.Concurrent.ConcurrentBag<Data>();
        }

        public void AddData(Archive.Sone.Data data)
        {
            Data.Add(data);
        }

        public void OrderByDateTime()
        {
            // Replaces Data with a new bag filled from the readings sorted newest first; anything
            // still holding the old bag keeps it unsorted.
            Data = new System.Collections.Concurrent.ConcurrentBag<Data>(System.Linq.Enumerable.OrderByDescending<Data, System.DateTime>(Data, d => d.DateTime));
        }

        public void Dispose()
        {
            // Empties the bag one item at a time; the object stays usable afterwards.
            while (!Data.IsEmpty)
            {
                Data element;
                Data.TryTake(out element);
            }
        }
    }
}
