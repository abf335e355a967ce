/*
 * Reads a month of hourly values from per-day YML files in a data directory into a D6271Table.
 * ParseData walks 31 day slots and loads each date's file through SumsForOneDay. SumsForOneDay
 * passes the file's lines to the разборСуток delegate, which returns the hourly strings, and
 * ParseData parses those into numbers. Values marked with an asterisk are parsed without it and
 * flagged in mmask.
 */
namespace Repa
{
    using System;
    using System.Globalization;
    using System.IO;

    internal sealed class YmlParser
    {
        static String name = "Radiation";

        /// <summary>
        /// SumsForOneDay invokes this directly, so it must be assigned before ParseData meets an
        /// existing file.
        /// </summary>
        public РазборСуток разборСуток;

        String path;

        public YmlParser(String datapath)
        {
            SetPath(datapath);
        }

        public void SetPath(String datapath)
        {
            if (Directory.Exists(datapath))
                path = datapath;
            else throw new ArgumentException("The path refers to an not existing Directory");
        }

        /// <summary>
        /// Holds per-hour flags from the last ParseData call: '*' marks a value that carried an
        /// asterisk and '\0' marks the rest.
        /// </summary>
        public char[][] mmask = new char[31][];

        // парсинг всех данных по дозам за месяц, включая данные для суток, декад, месяца
        public D6271Table ParseData(DateTime date)
        {
            double?[][] sums = new double?[31][];
            DateTime monthDate = new DateTime(date.Year, date.Month, 1);
            for (int day = 0; day < sums.Length; day++)
            {
                sums[day] = new double?[24];
                mmask[day] = new char[24];

                // Slots past the month's end keep 24 nulls; in February 2023, slots 28 to 30 stay
                // empty.
                if (monthDate.AddDays(day) < monthDate.AddMonths(1))
                {
                    string[] hourValues = SumsForOneDay(monthDate.AddDays(day));

                    for (int hour = 0; hour < hourValues.Length; hour++)
                        if (hourValues[hour] != null)
                        {
                            if (hourValues[hour].IndexOf('*') < 0)
                                sums[day][hour] = double.Parse(hourValues[hour], CultureInfo.InvariantCulture);
                            else
                            {
                                // The first character is dropped, so "*12.5" is stored as 12.5 and
                                // the hour is flagged.
                                sums[day][hour] = double.Parse(hourValues[hour].Substring(1), CultureInfo.InvariantCulture); //нет символа * в числе
                                mmask[day][hour] = '*';
                            }

                        }
                }
            }

            return new D6271Table(sums);
        }

        string[] SumsForOneDay(DateTime date)
        {
            // For 5 March 2024 the file name is 2024-03-05.YML. A missing file yields 24 nulls,
            // which leaves that day empty.
            string filename = Path.Combine(path, String.Format("{0:yyyy-MM-dd}.YML", date));

            if (File.Exists(filename))
            {
                String[] text = File.ReadAllLines(filename);
                return разборСуток(text);
            }
            else return new string[24];
        }


        string GetParameter(string text, String key)
        {
            // Returns the trimmed text after the first colon of the first comma-separated piece
            // that contains key followed by a colon. For "a: 1, b: 2" and key b it returns "2"; if
            // no piece matches it returns "".
            foreach (string line in text.Split(','))
            {
                if (line.IndexOf(key + ":") >= 0)
                    return line.Substring(line.IndexOf(':') + 1).Trim();
            }
            return "";
        }

        private static int GetHour(ref string line)
        {
            // Reads the two characters after the first single quote as decimal digits, so "'07"
            // gives 7.
            int posStart = line.IndexOf('\'') + 1;
            int h1 = line[posStart] - 0x30;
            int h2 = line[posStart + 1] - 0x30;
            return 10 * h1 + h2;
        }

        private static double? GetValue(ref string line)
        {
            // The number starts one character after the name and ends at the next comma or, if
            // there is none, at the next closing brace. Returns null when the name is missing or
            // neither terminator is found.
            int posDoseValueStart = line.IndexOf(name);

            if (posDoseValueStart < 0)
            {
                return null;
            }
            else
            {
                posDoseValueStart += name.Length + 1;
                int posDoseValueEnd = line.IndexOf(',', posDoseValueStart);
                if (posDoseValueEnd < 0)
                {
                    posDoseValueEnd = line.IndexOf('}', posDoseValueStart);
                    if (posDoseValueEnd < 0)
                        return null;
                }
                int length = posDoseValueEnd - posDoseValueStart;
                return double.Parse(line.Substring(posDoseValueStart, length), CultureInfo.InvariantCulture);
            }
        }
    }
}
