using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace CYVENIA.Chart
{
    /// <summary>
    /// Class which contains channel measurements and a parser of measurement files
    /// </summary>
    public class ZoneParser : IParser
    {
        /// <summary>
        /// Channels are kept across Parse calls until Clear is called, so parsing a second range
        /// adds to the data already collected.
        /// </summary>
        private string _dataPath;
        /// <summary>
        /// Collection of channels with their measurements
        /// </summary>
        private List<Channel> _channels = new List<Channel>();

        public DateTime StartTime { get; private set; }
        public DateTime EndTime { get; private set; }

        private string _typeOfTime;

        /// <summary>
        /// Constructor of ZoneParser class
        /// </summary>
        /// <param name="dataPath">a path to the directory with data files</param>
        /// <param name="typeOfTime">type of time shift: "local" or "solar"</param>
        public ZoneParser(string dataPath, string typeOfTime)
        {
            _dataPath = dataPath;
            _typeOfTime = typeOfTime;
        }

        /// <summary>
        /// Main method of parser, it reads the files line by line and calls parsing methods for each line
        /// </summary>
        /// <param name="start">first date of the interval</param>
        /// <param name="end">last date of the interval</param>
        public void Parse(DateTime start, DateTime end)
        {
            // The end date is inclusive; a missing day shows a message box and is skipped, so the
            // UI thread blocks once for each missing file.
            for (var i = start; i <= end; i = i.AddDays(1))
            {
                var fileName = GetFilename(i);
                if (!File.Exists(fileName))
                {
                    MessageBox.Show("wrong filename: " + fileName);
                    continue;
                }
                var lines = File.ReadAllLines(fileName);

                foreach (var line in lines)
                    AddLines(line, fileName);
            }
            try
            {
                // Start is the first time of the first channel and End the last time of the last
                // channel, in the order channels were first seen, which is not a minimum or
                // maximum over all channels. With no channels both stay default(DateTime).
                StartTime = _channels.Select(x => x.GetTimes().FirstOrDefault()).FirstOrDefault();
                EndTime = _channels.Select(x => x.GetTimes().LastOrDefault()).LastOrDefault();
            }
            catch (Exception)
            {
                MessageBox.Show("First and last time exception");
            }
        }

        private string GetFilename(DateTime dt)
        {
            return Path.Combine(_dataPath, dt.ToString("yyyy-MM-dd") + ".YML");
        }
        #region ParseLines
        /// <summary>
        /// Main method of parsing, parse happens through use of several methods
        /// </summary>
        /// <param name="line"></param>
        private void AddLines(string line, string filename)
        {
            // Lines of 12 characters or fewer hold no time, so they are dropped.
            DateTime dt;

            if (IsLineCanContainTime(line))
            {
                dt = GetTime(line, filename);
                // A time that could not be parsed comes back as MinValue and drops the line.
                if (dt == DateTime.MinValue)
                    return;
            }
            else
                return;

            line = GetLineWithoutTime(line);
            if (line == null)
                return;

            string[] channels = line.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (channels.Length == 0)
                return;
            foreach (var item in channels)
            {
                AddMeasureToCollection(item, dt);
            }
        }

        /// <summary>
        /// The method returns if the line can have a particular time
        /// </summary>
        /// <param name="line">a line in the file</param>
        private bool IsLineCanContainTime(string line)
        {
            if (line.Length <= 12)
                return false;
            return true;
        }

        /// <summary>
        /// The method returns time of a particular line
        /// </summary>
        /// <param name="line">a line in the file</param>
        private DateTime GetTime(string line, string filename)
        {
            string date = GetDate(filename);
            // Expects the time as HH:mm:ss at characters 3 to 10 of the line.
            string strTime = line.Substring(3, 8);

            DateTime dt = DateTime.MinValue;
            var timeShift = GetTimeShift(line);

            // The date comes from the file name, so a file named 2020-01-05.YML stamps every
            // reading with that day.
            if (DateTime.TryParseExact(date + " " + strTime, "yyyy-MM-dd HH:mm:ss", 
                                        CultureInfo.InvariantCulture,
                                        DateTimeStyles.None, out dt))
            {
                // The shift may roll the time into the previous or next day.
                dt += TimeSpan.FromSeconds(timeShift);
                return dt;
            }
            return dt;
        }

        private int GetTimeShift(string line)
        {
            int timeShift = 0;
            int open = line.IndexOf('(');
            int close = line.IndexOf(')');

            // The shift is read from a "(hours;seconds)" group; a missing or malformed group means
            // no shift.
            if(open==-1 || close == -1 || close <= open)
            {
                return timeShift;
            }
            string span = line.Substring(open + 1, close - open - 1);
            var shifts = span.Split(';');

            if(shifts.Length != 2)
            {
                return timeShift;
            }

            switch (_typeOfTime)
            {
                case "local":
                    // Local shift is whole hours, so "(3;120)" with "local" gives 3 × 3600 = 10800
                    // s.
                    timeShift = int.Parse(shifts[0].Trim()) * 3600;
                    break;
                case "solar":
                    // Solar shift is already in seconds, so "(3;120)" with "solar" gives 120 s.
                    // Any other type of time gives 0.
                    timeShift = int.Parse(shifts[1].Trim());
                    break;
            }
            return timeShift;
        }

        private string GetDate(string filename)
        {
            // Splits on both separators, so Windows and Linux paths work.
            var name = filename.Split('\\', '/');
            var fileName = name[name.Length - 1];

            int dotInd = fileName.IndexOf('.');

            return fileName.Substring(0, dotInd);
        }

        /// <summary>
        /// This method cuts the Time off of the line string
        /// </summary>
        /// <param name="line">a line in the file</param>
        private string GetLineWithoutTime(string line)
        {
            int open = line.IndexOf('{');
            int close = line.IndexOf('}');
            // Lines without braces yield -1 for both indexes, so close <= open and the line is
            // ignored.
            if (close <= open)
                return null;
            return line.Substring(open + 1, close - open - 1);
        }

        /// <summary>
        /// The method parses a channel measurement and adds it to the channel collection
        /// </summary>
        /// <param name="item">a channel part of the line</param>
        /// <param name="dt">time of the measurement</param>
        private void AddMeasureToCollection(string item, DateTime dt)
        {
            int colonIndex = item.IndexOf(':');

            // The channel id is only the first character as a digit, so ids run 0 to 9 and an item
            // like "12:..." counts as channel 1.
            int id = (int)char.GetNumericValue(item[0]);
            if (id == -1) return;

            // After the colon the value must be exactly two space-separated tokens, a number and
            // one more token, or the item is ignored.
            string[] value = item.Substring(colonIndex + 1).Trim().Split(' ');
            if (value.Length != 2)
                return;
            double val;
            // Parsed with en-US rules so '.' is the decimal point whatever the system locale is.
            if (!Double.TryParse(value[0], System.Globalization.NumberStyles.Any,
                                 new CultureInfo("en-US"), out val))
                return;

            // A channel is created the first time its id is seen, so _channels keeps ids in order
            // of first appearance.
            if (!_channels.Any(x => x.Number == id))
            {
                _channels.Add(new Channel(id));
            }
            _channels.Where(ch => ch.Number == id).First().Add(dt, val);
        }
        #endregion
        /// <summary>
        /// Returns null when no channel has this number.
        /// </summary>
        public Channel GetChannel(int number)
        {
            foreach (var ch in this._channels)
            {
                if (ch.Number == number)
                {
                    return ch;
                }
            }
            return null;
        }
        public void Clear()
        {
            _channels.Clear();
        }
    }
}
