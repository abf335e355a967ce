/*
 * Builds a month table of hourly means for one channel from per-day .YML files in a directory.
 * ParseData walks each calendar day of the month and calls SumsForOneDay. SumsForOneDay reads the
 * files named for the day before, the day itself and the day after, keeps each line whose time
 * lands on that day, and averages the channel's values per hour. IsLineContainTime reads the clock
 * time, and IsLineBelongsToTheCurrentDate may first shift it by an offset chosen by the time type.
 * Every file name is built from the stored directory path, which SetPath accepts only if it
 * exists.
 */
using System;
using System.IO;
using System.Security.Permissions;
using System.Linq;
using System.Globalization;

namespace CYVENIA.Meteo.D6271
{
  sealed class YmlParser
  {
    /// <summary>
    /// Directory that holds the .YML files; SetPath stores only one that exists, so a bad path
    /// never replaces a good one.
    /// </summary>
    private string path;
    /// <summary>
    /// Key that GetValue(string, string) searches for in each line as "channel:".
    /// </summary>
    private string channel;
    /// <summary>
    /// Selects the shift in IsLineBelongsToTheCurrentDate: "local", "solar", or any other value,
    /// including null from the shorter constructors, which means no shift.
    /// </summary>
    private readonly string _timeType;

    public YmlParser(string datapath, string channel, string timeType)
    {
      SetPath(datapath);
      this.channel = channel;
      _timeType = timeType;
    }

    public YmlParser(string datapath, string channel)
    {
      SetPath(datapath);
      this.channel = channel;
    }

    /// <summary>
    /// Leaves channel and time type null.
    /// </summary>
    public YmlParser(string datapath)
    {
      SetPath(datapath);
    }

    /// <summary>
    /// When the directory does not exist, this throws ArgumentException and keeps the previous
    /// path.
    /// </summary>
    public void SetPath(string datapath)
    {
      if (Directory.Exists(datapath))
      {
        path = datapath;
      }
      else
        throw new ArgumentException("The path refers to an not existing Directory");
    }


    /// <summary>
    /// Only the year and month of date are used. The result always has 31 rows of 24 hours, and
    /// rows past the month's end get an all-null array: a 30-day month leaves row 30 empty, and a
    /// 28-day month leaves rows 28 to 30 empty.
    /// </summary>
    public D6271Table ParseData(DateTime date)
    {
      double?[][] daySums = new double?[31][];

      DateTime monthStart = new DateTime(date.Year, date.Month, 1);
      for (int i = 0; i < daySums.Length; ++i)
      {
        if (monthStart.AddDays(i) < monthStart.AddMonths(1))
        {
          daySums[i] = SumsForOneDay(monthStart.AddDays(i));
        }
        else
        {
          daySums[i] = new double?[24];
        }
      }
      return new D6271Table(daySums);
    }


    /// <summary>
    /// Reads only the day's own file and takes the hour from GetHour and the value after
    /// "Radiation". For each hour with more than 10 readings it stores the mean times 3.6, rounded
    /// to two places; every other hour gets null.
    /// </summary>
    private double?[] SumsForOneDay_KBT(DateTime date)
    {
      double?[] data = new double?[24];

      string filename = Path.Combine(path, string.Format("{0:yyyy-MM-dd}.YML", date));
      if (File.Exists(filename))
      {
        string[] lines = File.ReadAllLines(filename);
        int[] numbers = new int[24];

        for (int i = 0; i < lines.Length; i++)
        {
          int hour = GetHour(ref lines[i]);
          double? rad = GetValue(ref lines[i]);
          if (hour >= 0 && hour < 24 && rad.HasValue)
          {
            // The first reading must replace the initial null, because null plus a number stays
            // null.
            data[hour] = data[hour] == null ? rad : data[hour] + rad;
            numbers[hour]++;
          }
        }
        for (int i = 0; i < data.Length; ++i)
        {
          if (numbers[i] > 10)
          {
            data[i] = 3.6 * data[i] / numbers[i];
            data[i] = Math.Round((double)data[i], 2);
          }
          else
          {
            data[i] = null;
          }
        }
      }
      return data;
    }

    /// <summary>
    /// Three files are read because a time shift can move a reading across midnight. With a local
    /// offset of 3 hours, 22:30 in the previous day's file becomes 01:30 on date and is added to
    /// hour 1. Missing files are skipped.
    /// </summary>
    private double?[] SumsForOneDay(DateTime date)
    {
      double?[] data = new double?[24];

      var dates = new[] { date.AddDays(-1), date, date.AddDays(1) };
      int[] numbers = new int[24];

      foreach (var fileDate in dates)
      {
        string filename = Path.Combine(path, string.Format("{0:yyyy-MM-dd}.YML", fileDate));
        if (File.Exists(filename))
        {
          string[] lines = File.ReadAllLines(filename);
          for (int i = 0; i < lines.Length; i++)
          {
            if (IsLineBelongsToTheCurrentDate(lines[i], fileDate, date, out int hour))
            {
              double? rad = GetValue(lines[i], channel);

              // A line without the channel is skipped: it neither resets the hour's sum nor counts.
              if (!rad.HasValue)
                continue;
              data[hour] = data[hour] == null ? rad : data[hour] + rad;
              numbers[hour]++;

            }
          }
        }
      }

      for (int i = 0; i < data.Length; ++i)
      {
        // An hour needs more than 10 readings, or it becomes null. For example, 12 readings
        // summing to 600 give 50.
        if (numbers[i] > 10)
        {
          data[i] = data[i] / numbers[i];
          data[i] = Math.Round((double)data[i], 2);
        }
        else
        {
          data[i] = null;
        }
      }

      return data;
    }

    #region New time format
    /// <summary>
    /// Returns true, with hour set to the possibly shifted hour, when the line's time lands on
    /// date; otherwise it returns false with hour -1. Offsets come from between the first '(' and
    /// the first ')' and are split on ';'.
    /// </summary>
    private bool IsLineBelongsToTheCurrentDate(string line, DateTime fileDate, DateTime date, out int hour)
    {
      if (IsLineContainTime(line, fileDate, out DateTime time))
      {

        int iStart = line.IndexOf('(');
        int iEnd = line.IndexOf(')');

        int offsetValue = 0;
        // With no parenthesised part, the unshifted time is compared.
        if (iEnd == -1 || iStart == -1 || iStart == iEnd)
        {
          if ((time.Year == date.Year) && (time.Month == date.Month) && (time.Day == date.Day))
          {
            hour = time.Hour;
            return true;
          }
          else
          {
            hour = -1;
            return false;
          }
        }
        else
        {
          var offsets = line.Substring(iStart + 1, iEnd - iStart - 1).Split(';');

          // Any other part count, such as "(3)", also leaves the time unshifted.
          if (offsets.Length != 2)
          {
            if ((time.Year == date.Year) && (time.Month == date.Month) && (time.Day == date.Day))
            {
              hour = time.Hour;
              return true;
            }
            else
            {
              hour = -1;
              return false;
            }
          }

          if (_timeType == "local")
          {
            // The first part is in hours, and "(3;-1800)" adds 10800 seconds. A part that fails to
            // parse leaves offsetValue at 0, so the time does not move.
            int localOffsetSeconds = (Int32.TryParse(offsets[0], out offsetValue)) ? offsetValue * 3600 : offsetValue;

            time = time + TimeSpan.FromSeconds(localOffsetSeconds);

            if ((time.Year == date.Year) && (time.Month == date.Month) && (time.Day == date.Day))
            {
              hour = time.Hour;
              return true;
            }
            else
            {
              hour = -1;
              return false;
            }
          }
          else if (_timeType == "solar")
          {
            // The second part is taken as seconds, so "(3;-1800)" moves 06:15:00 back to 05:45:00.
            // An unparsable part gives 0.
            int solarOffset = (Int32.TryParse(offsets[1], out offsetValue)) ? offsetValue : offsetValue;

            time = time + TimeSpan.FromSeconds(solarOffset);

            if ((time.Year == date.Year) && (time.Month == date.Month) && (time.Day == date.Day))
            {
              hour = time.Hour;
              return true;
            }
            else
            {
              hour = -1;
              return false;
            }
          }
          else
          {
            if ((time.Year == date.Year) && (time.Month == date.Month) && (time.Day == date.Day))
            {
              hour = time.Hour;
              return true;
            }
            else
            {
              hour = -1;
              return false;
            }
          }
        }
      }
      else
      {
        hour = -1;
        return false;
      }
    }

    /// <summary>
    /// Reads the eight characters from index 3 as HH:mm:ss and puts that clock time on fileDate, so
    /// the characters "06:15:00" give 06:15 on that file's day. A line that is too short or in
    /// another format makes Substring or ParseExact throw, and the catch turns that into false.
    /// </summary>
    private bool IsLineContainTime(string line, DateTime fileDate, out DateTime time)
    {
      try
      {
        DateTime timeValue = DateTime.ParseExact(line.Substring(3, 8).Trim(), "HH:mm:ss", null);
        time = new DateTime(fileDate.Year, fileDate.Month, fileDate.Day, timeValue.Hour, timeValue.Minute, timeValue.Second);
        return true;
      }
      catch (Exception)
      {
        time = DateTime.MinValue;
        return false;
      }
    }
    #endregion
    #region Old time format
    /// <summary>
    /// Works like SumsForOneDay_KBT but without the 3.6 factor: it reads one file, takes the hour
    /// from GetHour and rounds each mean to two places for hours with more than 10 readings.
    /// </summary>
    private double?[] SumsForOneDay_(DateTime date)
    {
      double?[] data = new double?[24];

      string filename = Path.Combine(path, string.Format("{0:yyyy-MM-dd}.YML", date));
      if (File.Exists(filename))
      {
        string[] lines = File.ReadAllLines(filename);
        int[] numbers = new int[24];

        for (int i = 0; i < lines.Length; i++)
        {
          int hour = GetHour(ref lines[i]);
          double? rad = GetValue(ref lines[i]);
          if (hour >= 0 && hour < 24 && rad.HasValue)
          {
            data[hour] = data[hour] == null ? rad : data[hour] + rad;
            numbers[hour]++;
          }
        }
        for (int i = 0; i < data.Length; ++i)
        {
          if (numbers[i] > 10)
          {
            data[i] = data[i] / numbers[i];
            data[i] = Math.Round((double)data[i], 2);
          }
          else
          {
            data[i] = null;
          }
        }
      }
      return data;
    }
    #endregion
    #region  Get from .yml-file data 
    /// <summary>
    /// Reads the two characters after the first apostrophe as an hour, subtracting 48, the code of
    /// '0', from each, so "'07" gives 7. With no apostrophe, the first two characters are read.
    /// Callers keep only results from 0 to 23.
    /// </summary>
    private static int GetHour(ref string line)
    {
      int startIndex = line.IndexOf('\'') + 1;
      // An empty line, or one too short to hold the two digits, gives -1.
      if (startIndex + 1 >= line.Length)
        return -1;
      int h1 = line[startIndex] - 48;
      int h2 = line[startIndex + 1] - 48;
      return 10 * h1 + h2;
    }

    private static string name = "Radiation";

    /// <summary>
    /// Finds "channel:" and parses the text up to the next ',' (or, if there is none, the next '}')
    /// with invariant culture, so "G1:512.5," gives 512.5. A missing key or terminator gives null,
    /// and text that is not a number makes double.Parse throw.
    /// </summary>
    private double? GetValue(string line, string channel)
    {
      int startPos = line.IndexOf(channel + ":");
      if (startPos < 0)
        return null;
      startPos += channel.Length + 1;
      int endPos = line.IndexOf(',', startPos);
      if (endPos < 0)
      {
        endPos = line.IndexOf('}', startPos);
        if (endPos < 0)
          return null;
      }
      int lenght = endPos - startPos;
      return double.Parse(line.Substring(startPos, lenght), System.Globalization.CultureInfo.InvariantCulture);
    }
    #endregion
    #region  Get value
    /// <summary>
    /// Works like the channel version, but it searches for the name without a colon and skips the
    /// one character that follows it.
    /// </summary>
    private static double? GetValue(ref string line)
    {
      int startPos = line.IndexOf(name);
      if (startPos < 0)
        return null;
      startPos += name.Length + 1;
      int endPos = line.IndexOf(',', startPos);
      if (endPos < 0)
      {
        endPos = line.IndexOf('}', startPos);
        if (endPos < 0)
          return null;
      }
      int lenght = endPos - startPos;
      return double.Parse(line.Substring(startPos, lenght), System.Globalization.CultureInfo.InvariantCulture);
    }
    #endregion
  }
}
