/*
 * Holds two data types used when archives are written. ArchiveFolder carries the hour, minute and
 * VOD folder paths that FolderBuilder.Build produced, with a flag for each saying whether it was
 * created. ArchiveFile gathers one day's readings per channel through Add and keeps a sorted list
 * of the distinct timestamps seen. It turns them into a CSV header and one row per timestamp, with
 * channels in name order in both so that columns line up. ArchiveFileRecorder writes out what
 * GetHeader and GetLines return.
 */
using System.Linq;

namespace Archive.Sone
{
    /// <summary>
    /// Immutable after construction; a flag is false when FolderBuilder's directory creation threw,
    /// and then its path may not exist.
    /// </summary>
    public class ArchiveFolder
    {
        public string FolderForHours { get; private set; }
        public string FolderForMinutes { get; private set; }
        public string FolderForSone { get; private set; }

        public bool IsFolderForHoursExist { get; private set; }
        public bool IsFolderForMinutesExist { get; private set; }
        public bool IsFolderForSoneExist { get; private set; }

        public ArchiveFolder(string folderForHours, string folderForMinutes, string folderForSone, bool isFolderForHoursExist, bool isFolderForMinutesExist, bool isFolderForSoneExist)
        {
            FolderForHours = folderForHours;
            FolderForMinutes = folderForMinutes;
            FolderForSone = folderForSone;
            IsFolderForHoursExist = isFolderForHoursExist;
            IsFolderForMinutesExist = isFolderForMinutesExist;
            IsFolderForSoneExist = isFolderForSoneExist;
        }
    }

    /// <summary>
    /// Filename and the date part of every row come from the date given at construction, not from
    /// the readings.
    /// </summary>
    public class ArchiveFile : IArchiveFile
    {
        private readonly System.DateTime _date;
        /// <summary>
        /// Channel name to its readings; the key set decides the columns in GetHeader and GetLines.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<ChannelData>> _data;
        /// <summary>
        /// Distinct reading times across all channels, kept in ascending order; each one becomes
        /// one output row.
        /// </summary>
        private System.Collections.Generic.List<System.DateTime> _dateTime;

        public string Filename
        {
            get
            {
                // For example, a date of 5 March 2021 gives "2021-03-05.csv".
                return _date.Year.ToString("D4") + "-" +
                    _date.Month.ToString("D2") + "-" +
                    _date.Day.ToString("D2") + ".csv";
            }
        }

        /// <summary>
        /// True only while no channel has been added.
        /// </summary>
        public bool IsEmpty { get { return _data.Keys.Count == 0; } }
        public System.DateTime Date { get { return _date; } }

        public ArchiveFile(System.DateTime date)
        {
            _date = date;
            _data = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<ChannelData>>();
            _dateTime = new System.Collections.Generic.List<System.DateTime>();
        }

        public void Add(string channelName, ChannelData data)
        {
            if (!_data.ContainsKey(channelName))
            {
                _data.Add(channelName, new System.Collections.Generic.List<ChannelData> { data });
            }

            _data[channelName].Add(data);
            _dateTime.Add(data.Date);

            // Rebuilt after each Add so the list never holds a time twice and stays sorted, even
            // when channels report the same minute or arrive out of order.
            _dateTime = _dateTime
                .Distinct()
                .OrderBy(d => d)
                .ToList();
        }

        /// <summary>
        /// Channels are sorted by name, here and in GetLines, so each value sits under its
        /// channel's column.
        /// </summary>
        public string GetHeader()
        {
            var header = "дата время;";
            var radiationColumns = " ";
            var voltageColumns = " ";
            var sortedData = _data.Keys.OrderBy(x => x);

            foreach (var channel in sortedData)
            {
                // All radiation columns come first, then all voltage columns; channels B and A
                // give A and B radiation, then A and B voltage.
                radiationColumns += channel + " кВт/м2;";
                voltageColumns += channel + "  мВ;";
            }

            return header + radiationColumns + voltageColumns;
        }

        public System.Collections.Generic.List<string> GetLines()
        {
            var radiationCells = string.Empty;
            var voltageCells = string.Empty;
            System.Collections.Generic.List<string> lines = new System.Collections.Generic.List<string>();

            foreach (var dt in _dateTime)
            {
                // A channel with no reading at this timestamp adds empty cells, so later values in
                // that row stay under their columns.
                foreach (var channel in _data.Keys.OrderBy(x => x))
                {
                    // Null when nothing matches, so a missing reading is not taken for a 0.
                    System.Nullable<double> radiation = _data[channel].Where(t => t.Date == dt).Select(r => (double?)r.Radiation).FirstOrDefault();
                    System.Nullable<double> voltage = _data[channel].Where(t => t.Date == dt).Select(r => (double?)r.Voltage).FirstOrDefault();

                    // Both values come from the same first matching reading, so they are either
                    // both present or both null.
                    if (radiation != null && voltage != null)
                    {
                        // The 0.## format keeps at most two decimals, e.g. 1.236 becomes 1.24 and
                        // 2.5 stays 2.5; the decimal separator follows the current culture.
                        radiationCells += " " + string.Format("{0:0.##}", radiation) + ";";
                        voltageCells += " " + string.Format("{0:0.##}", voltage) + ";";
                    }
                    else
                    {
                        radiationCells += " ;";
                        voltageCells += " ;";
                    }
                }

                // Day, month and year come from the file's own date and only hour and minute come
                // from the timestamp, e.g. "05.03.2021 07:15;" followed by the radiation cells,
                // then the voltage cells.
                lines.Add(_date.Day.ToString("D2") + "." +
                    _date.Month.ToString("D2") + "." +
                    _date.Year.ToString("D4") + " " +
                    dt.Hour.ToString("D2") + ":" +
                    dt.Minute.ToString("D2") + ";" +
                    radiationCells +
                    voltageCells);

                // Cleared per timestamp so each row holds only its own cells.
                radiationCells = string.Empty;
                voltageCells = string.Empty;
            }

            return lines;
        }
    }
}
