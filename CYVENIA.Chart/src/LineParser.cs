/*
 * Parses one line of a measurement file into a timestamp and the value of one named parameter. The
 * time of day is read from the eight characters after the first apostrophe. An optional
 * "(local;solar)" group gives two shifts, and a brace group holds "name: value" pairs. Each call
 * overwrites the result properties, so callers copy them before parsing the next line.
 */
using System;
using System.Globalization;

namespace CYVENIA.Chart
{
    public class LineParser
    {
        private string _parameter;

        public string UtcTime { get; private set; }

        public string LocalTimeShift { get; private set; }

        public string SolarTimeShifts { get; private set; }

        public double Value { get; private set; }

        public DateTime Time { get; private set; }

        public LineParser(string parameter)
        {
            _parameter = parameter;
        }

        public bool Parse(string line,string typeOfTime, string filename)
        {
            if (String.IsNullOrEmpty(line))
            {
                return false;
            }
            try
            {
                // With no apostrophe, IndexOf gives -1, so the time is read from the start of the
                // line; a line too short for eight characters throws and Parse returns false.
                int timeIndexStart = line.IndexOf('\'') + 1;
                UtcTime = line.Substring(timeIndexStart, 8);
                int shiftIndexStart = line.IndexOf('(');
                int shiftIndexEnd = line.IndexOf(')');
                if(shiftIndexStart != -1 && shiftIndexEnd != -1)
                {
                    // Only the first '(' and the first ')' count; a ')' placed before the '('
                    // gives a negative length, which throws and yields false.
                    string[] shifts = line.Substring(shiftIndexStart + 1, shiftIndexEnd - shiftIndexStart - 1).Split(';');
                    if (shifts.Length != 2)
                    {
                        return false;
                    }
                    LocalTimeShift = shifts[0];
                    SolarTimeShifts = shifts[1];
                }
                else
                {
                    // Without a shift group, both shifts are zero, so local and solar times equal
                    // UTC.
                    LocalTimeShift = "0";
                    SolarTimeShifts = "0";
                }
                Time = GetDateTime(typeOfTime, filename);
                Value = GetValue(line);
                return true;
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
                return false;
            }
        }

        private DateTime GetDateTime(string typeOfTime, string filename)
        {
            var date = DateTime.ParseExact(filename, "yyyy-MM-dd", new CultureInfo("en-US"));
            var time = TimeSpan.ParseExact(UtcTime, "g", new CultureInfo("en-US"));
            var result = date.Add(time);
            // Example: time "12:00:00" with "(3;-600)" gives 15:00:00 for "local", since that
            // shift is in whole hours, and 11:50:00 for "solar", since that shift is in seconds;
            // any other type, including null, stays UTC.
            switch (typeOfTime)
            {
                case "utc":
                    return result;
                case "local":
                    int localShift = int.Parse(LocalTimeShift);
                    return result.AddHours(localShift);
                case "solar":
                    int solarShift = int.Parse(SolarTimeShifts);
                    return result + TimeSpan.FromSeconds(solarShift);
                default:
                    return result;
            }
        }

        private double GetValue(string line)
        {
            string result = String.Empty;
            int valueStart = line.IndexOf('{') + 1;
            int valueEnd = line.IndexOf('}') - 1;
            // If the closing brace is missing or the body is shorter than two characters,
            // double.MinValue is returned and Parse still reports success.
            if(valueStart >= valueEnd)
            {
                return double.MinValue;
            }
            // Example: "{a: 1.5, b: 2}" gives the pairs "a: 1.5" and "b: 2". A trimmed pair matches
            // only if splitting on spaces gives exactly two parts. The last match wins.
            string[] pairs = line.Substring(valueStart, valueEnd - valueStart + 1).Split(',');
            foreach (var pair in pairs)
            {
                string[] parameterValue = pair.Trim().Split(' ');
                if(parameterValue.Length == 2)
                {
                    if(_parameter + ":" == parameterValue[0].Trim())
                    {
                        result = parameterValue[1].Trim();
                    }
                }
            }
            // If no pair matched, result is still empty and double.Parse throws, so Parse returns
            // false for that line.
            return double.Parse(result, NumberStyles.Float, new CultureInfo("en-US"));
        }

    }
}
