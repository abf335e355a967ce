/*
 * Reads per-day files named yyyy-MM-dd.YML from one directory and turns their lines into
 * index-aligned arrays of timestamps and numeric values over a date range. Each public ReadData
 * walks the days from start to end and calls a private per-day ReadData, which appends to the same
 * ref arrays, so rows come out ordered by day and then by line. The per-day reader grows every
 * array by the file's line count and fills rows with GetTime plus GetValue, GetValueNext or
 * GetValueLast. It skips lines that fail to parse and then trims all arrays to the rows kept.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace CYVENIA.Chart
{
    /// <summary>
    /// Class for parsing YML-files
    /// </summary>
    internal sealed class YmlParser
    {
        /// <summary>
        /// Directory searched for the day files; it is assigned only by SetPath, after that
        /// directory has been found to exist.
        /// </summary>
        private string path;
        /// <summary>
        /// When null, every line of a file is read; otherwise only lines containing this text
        /// (case-sensitive substring) are kept, and the single-value read also uses it as the key
        /// of the value taken.
        /// </summary>
        private string name;

        /// <summary>
        /// Constructor with one parameter
        /// </summary>
        /// <param name="datapath">this is path to Directory</param>
        public YmlParser(string datapath)
        {
            // Throws ArgumentException for a missing directory, so no instance is created around a
            // path that did not exist at construction.
            SetPath(datapath);
        }

        /// <summary>
        /// Constructor with two parameters
        /// </summary>
        /// <param name="datapath">this is a path to Directory</param>
        /// <param name="valueName">name of the value which we read</param>
        public YmlParser(string datapath, string valueName)
            : this(datapath)
        {
            name = valueName;
        }

        /// <summary>
        /// Method for setting path to Directory
        /// </summary>
        /// <param name="datapath"></param>
        public void SetPath(string datapath)
        {
            // On failure path keeps its previous value, so a rejected SetPath on an existing
            // instance leaves it usable.
            if (Directory.Exists(datapath))
            {
                path = datapath;
            }
            else
            {
                throw new ArgumentException("The path refers to an not existing Directory");
            }
        }

        /// <summary>
        /// Method which read all data from .YML-file to arrays of Measurings and Times
        /// </summary>
        /// <param name="start">start date of time interval</param>
        /// <param name="end">end date of time interval</param>
        /// <param name="time">out array of times</param>
        /// <param name="measurings">out array of measurings</param>
        public void ReadData(DateTime start, DateTime end, out DateTime[] time, out double[] measurings)
        {
            // The out arrays start empty, so a range in which no day file exists returns
            // zero-length arrays rather than null.
            time = new DateTime[0];
            measurings = new double[0];

            // Swapping lets a reversed range read the same days as the forward one.
            if (start > end)
            {
                var temp = start;
                start = end;
                end = temp;
            }

            // The loop starts at midnight of the first day but compares against the full end
            // value, so the end day is included whenever its file exists, whatever the time of day
            // of end.
            for (DateTime d = start.Date; d <= end; d = d.AddDays(1))
            {
                // Each day's rows are appended after those already collected, and a day whose file
                // is missing adds nothing and raises no error.
                ReadData(d, ref time, ref measurings);
            }
        }

        /// <summary>
        /// Method which read data from one .YML-file
        /// </summary>
        /// <param name="date">date in .YML-file name</param>
        /// <param name="time">array of times</param>
        /// <param name="value">array of measurings</param>
        private void ReadData(DateTime date, ref DateTime[] time, ref double[] value)
        {
            //Get full path to .YML-file
            string fn = System.IO.Path.Combine(path, string.Format("{0:yyyy-MM-dd}.YML", date));
            //if file exists, parsing it
            if (File.Exists(fn))
            {
                string[] lines = System.IO.File.ReadAllLines(fn);
                int n = time.Length;
                // The line count is an upper bound, because each line yields at most one row; n is
                // the next write position and starts after rows from earlier days.
                Array.Resize(ref time, n + lines.Length);
                Array.Resize(ref value, n + lines.Length);

                foreach (var line in lines)
                {
                    try
                    {
                        // Lines without name are skipped when a name is set.
                        if (!(name == null || line.IndexOf(name) >= 0))
                        {
                            continue;
                        }

                        // The time of day comes from the line and is added to the file's date at
                        // midnight, e.g. a line starting '12:30:00' in 2020-05-01.YML gives
                        // 2020-05-01 12:30:00.
                        time[n] = date + GetTime(line);
                        value[n] = GetValue(line, name);

                        // n advances only after both the time and the value have parsed, so a
                        // failing line is dropped by the empty catch, and anything it wrote into
                        // slot n is overwritten by the next good line or cut by the trim below.
                        n++;
                    }
                    catch { }
                }

                // Trims every array to the rows actually kept, e.g. 2 earlier rows plus a 5-line
                // file with 3 good lines grows the arrays to 7 and trims them to 5.
                if (n < time.Length)
                {
                    Array.Resize(ref time, n);
                    Array.Resize(ref value, n);
                }
            }
        }

        /// <summary>
        /// Three-value variant: the same day loop as the single-value read, filling RadiationQ,
        /// RadiationD and RadiationR values that share their index with time.
        /// </summary>
        public void ReadData(DateTime start, DateTime end, out DateTime[] time, out double[] measuringsQ, out double[] measuringsD, out double[] measuringsR)
        {
            time = new DateTime[0];
            measuringsQ = new double[0];
            measuringsD = new double[0];
            measuringsR = new double[0];

            if (start > end)
            {
                var temp = start;
                start = end;
                end = temp;
            }

            for (DateTime d = start.Date; d <= end; d = d.AddDays(1))
            {
                ReadData(d, ref time, ref measuringsQ, ref measuringsD, ref measuringsR);
            }
        }
        /// <summary>
        /// Method which read all data from .YML-files to arrays of Measurings and Times
        /// </summary>
        /// <param name="start">start date of time interval</param>
        /// <param name="end">end date of time interval</param>
        /// <param name="time">out array of times</param>
        public void ReadData(DateTime start, DateTime end, out DateTime[] time, out double[] measuringsS, out double[] measuringsD, 
                             out double[] measuringsQ, out double[] measuringsR, out double[] measuringsB, out double[] measuringsQk, out double[] measuringsQet, out double[] measuringsX)
        {
            // Eight-value variant with the same day loop; every out array stays the same length as
            // time, and index i of each refers to the same line.
            time = new DateTime[0];
            measuringsS = new double[0];
            measuringsD = new double[0];
            measuringsQ = new double[0];
            measuringsR = new double[0];
            measuringsB = new double[0];
            measuringsQk = new double[0];
            measuringsQet = new double[0];
            measuringsX = new double[0];

            if (start > end)
            {
                var temp = start;
                start = end;
                end = temp;
            }

            for (DateTime d = start.Date; d <= end; d = d.AddDays(1))
            {
                ReadData(d, ref time, ref measuringsS, ref measuringsD,
                         ref measuringsQ, ref measuringsR, ref measuringsB,
                         ref measuringsQk, ref measuringsQet, ref measuringsX);
            }
        }

        /// <summary>
        /// Per-day reader for the three-value variant; the name filter still applies, but the
        /// values are looked up by their fixed keys rather than by name.
        /// </summary>
        private void ReadData(DateTime date, ref DateTime[] time, ref double[] value1, ref double[] value2, ref double[] value3)
        {
            //Get full path to .YML-file
            string fn = System.IO.Path.Combine(path, string.Format("{0:yyyy-MM-dd}.YML", date));
            //if file exists, parsing it
            if (File.Exists(fn))
            {
                var lines = System.IO.File.ReadAllLines(fn);
                int n = time.Length;
                Array.Resize(ref time, n + lines.Length);
                Array.Resize(ref value1, n + lines.Length);
                Array.Resize(ref value2, n + lines.Length);
                Array.Resize(ref value3, n + lines.Length);

                foreach (var line in lines)
                {
                    try
                    {
                        if (!(name == null || line.IndexOf(name) >= 0))
                        {
                            continue;
                        }

                        time[n] = date + GetTime(line);
                        // Each value is rounded to 3 decimals, e.g. RadiationQ:0.12349, gives
                        // 0.123; if any of the three fields fails, the whole line is skipped.
                        value1[n] = Math.Round(GetValue(line, "RadiationQ"), 3);
                        value2[n] = Math.Round(GetValueNext(line, "RadiationD"), 3);
                        // The last field ends at '}' rather than ',', which is why GetValueLast is
                        // used here.
                        value3[n] = Math.Round(GetValueLast(line, "RadiationR"), 3);

                        n++;
                    }
                    catch { }
                }

                if (n < time.Length)
                {
                    Array.Resize(ref time, n);
                    Array.Resize(ref value1, n);
                    Array.Resize(ref value2, n);
                    Array.Resize(ref value3, n);
                }
            }
        }

        /// <summary>
        /// Per-day reader for the eight-value variant, with the same grow, fill and trim steps as
        /// the three-value reader.
        /// </summary>
        private void ReadData(DateTime date, ref DateTime[] time, ref double[] value1, ref double[] value2, ref double[] value3, 
                              ref double[] value4, ref double[] value5, ref double[] value6, ref double[] value7, ref double[] value8)
        {
            //Get full path to .YML-file
            string fn = System.IO.Path.Combine(path, string.Format("{0:yyyy-MM-dd}.YML", date));
            //if file exists, parsing it
            if (File.Exists(fn))
            {
                var lines = System.IO.File.ReadAllLines(fn);
                int n = time.Length;
                Array.Resize(ref time, n + lines.Length);
                Array.Resize(ref value1, n + lines.Length);
                Array.Resize(ref value2, n + lines.Length);
                Array.Resize(ref value3, n + lines.Length);
                Array.Resize(ref value4, n + lines.Length);
                Array.Resize(ref value5, n + lines.Length);
                Array.Resize(ref value6, n + lines.Length);
                Array.Resize(ref value7, n + lines.Length);
                Array.Resize(ref value8, n + lines.Length);

                foreach (var line in lines)
                {
                    try
                    {
                        if (!(name == null || line.IndexOf(name) >= 0))
                        {
                            continue;
                        }

                        time[n] = date + GetTime(line);
                        value1[n] = Math.Round(GetValue(line, "RadiationS"), 3);
                        // With a key given, GetValueNext finds the same span as GetValue; only the
                        // final field differs, ending at '}'.
                        value2[n] = Math.Round(GetValueNext(line, "RadiationD"), 3);
                        value3[n] = Math.Round(GetValueNext(line, "RadiationQ"), 3);
                        value4[n] = Math.Round(GetValueNext(line, "RadiationR"), 3);
                        value5[n] = Math.Round(GetValueNext(line, "RadiationB"), 3);
                        value6[n] = Math.Round(GetValueNext(line, "RadiationQk"), 3);
                        value7[n] = Math.Round(GetValueNext(line, "RadiationQet"), 3);
                        value8[n] = Math.Round(GetValueLast(line, "RadiationX"), 3);

                        n++;
                    }
                    catch { }
                }

                if (n < time.Length)
                {
                    Array.Resize(ref time, n);
                    Array.Resize(ref value1, n);
                    Array.Resize(ref value2, n);
                    Array.Resize(ref value3, n);
                    Array.Resize(ref value4, n);
                    Array.Resize(ref value5, n);
                    Array.Resize(ref value6, n);
                    Array.Resize(ref value7, n);
                    Array.Resize(ref value8, n);
                }
            }
        }

        /// <summary>
        /// Returns the text between the first two single quotes parsed as a TimeSpan; with no
        /// closing quote the length goes negative and Substring throws, which the caller's catch
        /// turns into a skipped line.
        /// </summary>
        private static TimeSpan GetTime(string line)
        {
            int start = line.IndexOf('\'');
            start++;
            int end = line.IndexOf('\'', start);
            int length = end - start;
            return TimeSpan.Parse(line.Substring(start, length));
        }

        /// <summary>
        /// Returns the number after "fieldName:" up to the next comma, or with a null fieldName,
        /// the number after the first ':' that follows '{'.
        /// </summary>
        private static double GetValue(string line, string fieldName)
        {
            int start;
            if (fieldName != null)
            {
                string key = string.Format("{0}:", fieldName);
                // If "name:" is absent, IndexOf returns -1 and start becomes key.Length - 1, so a
                // wrong span is read; this usually fails to parse and the line is skipped.
                start = line.IndexOf(key) + key.Length;
            }
            else
            {
                // With no key, this takes the first field inside the braces.
                start = line.IndexOf(":", line.IndexOf('{')) + 1;
            }
            // The value must be followed by a comma; without one, end is -1, the length is
            // negative and Substring throws.
            int end = line.IndexOf(',', start);
            int length = end - start;
            // The invariant culture fixes '.' as the decimal separator whatever the system locale.
            return double.Parse(line.Substring(start, length), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Same as GetValue when a key is given; with a null key it reads the value after the first
        /// ':' that follows the first comma, that is the second field.
        /// </summary>
        private static double GetValueNext(string line, string fieldName)
        {
            int start;
            if (fieldName != null)
            {
                string key = string.Format("{0}:", fieldName);
                start = line.IndexOf(key) + key.Length;
            }
            else
            {
                start = line.IndexOf(":", line.IndexOf(',')) + 1;
            }
            int end = line.IndexOf(',', start);
            int length = end - start;
            return double.Parse(line.Substring(start, length), CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Like GetValueNext, but the value runs up to '}', so it reads the final field of the
        /// braced list.
        /// </summary>
        private static double GetValueLast(string line, string fieldName)
        {
            int start;
            if (fieldName != null)
            {
                string key = string.Format("{0}:", fieldName);
                start = line.IndexOf(key) + key.Length;
            }
            else
            {
                start = line.IndexOf(":", line.IndexOf(',')) + 1;
            }
            // A line lacking '}' after the value gives a negative length, and Substring throws.
            int end = line.IndexOf('}', start);
            int length = end - start;
            return double.Parse(line.Substring(start, length), CultureInfo.InvariantCulture);
        }
    }
}
