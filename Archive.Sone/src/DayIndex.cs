/*
 * Positions of one channel's day in its Data: Start inclusive, End exclusive, Current the resume
 * point.
 */
namespace Archive.Sone
{
    public class DayIndex
    {
        public string ChannelName { get; set; }
        public int Start { get; set; }
        public int End { get; set; }
        public int Current { get; set; }
    }
}
