/*
 * Builds a month table of hourly means of the RadiationD value from per-day .YML files in one
 * directory. ParseData visits each day of the month and calls SumsForOneDay. SumsForOneDay reads
 * only that day's file, takes each line's hour from GetHour and value from GetValue, and averages
 * per hour. There is no time shift and no channel choice: the key is fixed in the static field
 * name. The constructor must store an existing directory through SetPath before any parsing.
 */
using System;
using System.IO;
using System.Security.Permissions;
using System.Globalization;

namespace CYVENIA.Meteo.D6271
{
  sealed class YmlParserD
  {
    private string path;

    public YmlParserD(string datapath)
    {
      SetPath(datapath);

    }

    /// <summary>
    /// When the directory is missing, this throws ArgumentException and keeps the previous path.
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
    /// Only the year and month of date matter. Rows past the month's last day hold 24 nulls, so the
    /// result always has 31 rows.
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
    /// Same as SumsForOneDay, except that the hourly mean is multiplied by 3.6 before rounding.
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
    #region  --- Метод SumsForOneDay (date) ---
    /// <summary>
    /// A missing file gives 24 nulls. A line counts only when GetHour yields 0 to 23 and GetValue
    /// finds a value, and the first reading replaces the hour's initial null.
    /// </summary>
    private double?[] SumsForOneDay(DateTime date)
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
          // More than 10 readings are needed: 11 readings summing to 110 give 10, while 10
          // readings give null.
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
    #region  --- Получить из .yml-файла определённые данные
    /// <summary>
    /// Takes the two characters after the first apostrophe and subtracts 48, the code of '0', from
    /// each, so "'14" gives 14. With no apostrophe, the line's first two characters are read.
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

    private static string name = "RadiationD";

    #endregion
    #region  --- Получить значение ---
    private static double? GetValue(ref string line)
    {
      // The colon ties the match to the exact key. Text up to the next ',' or '}' is parsed with
      // invariant culture, null comes back if either terminator is missing, and non-numeric text
      // makes double.Parse throw.
      int startPos = line.IndexOf(name + ":");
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
