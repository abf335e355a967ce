/*
 * Reads a month of readings for one channel from per-day text files in a folder and returns them
 * as a DataInMonth. GetData selects files whose names start with a yyyy-MM-dd date near the month
 * and reads them in parallel. Each line passes through ParseData, which builds the time from the
 * file name and the line, shifts it via GetTimeShift, and keeps only readings that land in the
 * requested month. The typeOfTime setting decides whether the shift is local hours or solar
 * seconds.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Archive.Sone
{
	public class TelnerenMeteoArchiveReader:IDisposable
	{
		private Folder _folder;
		private string _channelName;
		/// <summary>
		/// Only "local" and "solar" produce a shift in GetTimeShift; any other value leaves times
		/// unshifted.
		/// </summary>
		private string _typeOfTime;
		/// <summary>
		/// Minute-truncated times of the parsed readings, added under a lock because files are
		/// parsed concurrently.
		/// </summary>
		private List<DateTime> _allExistingDate; 

		public TelnerenMeteoArchiveReader(Folder folder,string channelName, string typeOfTime)
		{
			_folder = folder;
			_channelName = channelName;
			_typeOfTime = typeOfTime;
			_allExistingDate = new List<DateTime>();
		}

		public DataInMonth GetData(DateTime month)
		{
			DataInMonth data = new DataInMonth(_folder, month, _channelName);
			string[] allFiles = Directory.GetFiles(_folder.Path);
			var parallelOptions = new ParallelOptions { MaxDegreeOfParallelism = 4 };
			// Up to 4 files are read at once, each adding its parsed readings to the same
			// DataInMonth.
			Parallel.ForEach(allFiles, parallelOptions, filename =>
				                                   {
					                                   if (DoesThisFileBelongToThisDate(filename, month))
					                                   {
						                                   using (StreamReader reader = new StreamReader(filename, Encoding.Default))
						                                   {
							                                   while (!reader.EndOfStream)
							                                   {
								                                   string line = reader.ReadLine();
								                                   if (line != null)
								                                   {
									                                   // The file name without extension supplies the date
									                                   // part of each reading's timestamp.
									                                   Data newData = ParseData(line, Path.GetFileNameWithoutExtension(filename), month);
									                                   if (newData != null)
									                                   {
										                                   data.AddData(newData);
									                                   }
								                                   }
							                                   }
						                                   }
					                                   }
				                                   });
			return data;
		}
		
		private bool DoesThisFileBelongToThisDate(string filePath, DateTime monthDate)
		{
			// For monthDate 2013-03-01 the window is 2013-02-28 to 2013-04-01 inclusive.
			// Neighbouring days are therefore read too, and readings that the time shift moves
			// into the month are kept; ParseData drops the rest.
			DateTime monthDateInitial = monthDate.AddDays(-1);
			DateTime monthDateFinal = monthDate.AddMonths(1);
			string[] parsedDateTime = Path.GetFileNameWithoutExtension(filePath).Split('-');
			// Names without at least three dash-separated parts, or whose first three parts are
			// not a valid date, are ignored.
			if (parsedDateTime.Length < 3) return false;
			DateTime dateTime;
			try
			{
				dateTime = DateTime.ParseExact(parsedDateTime[0] + "-" + parsedDateTime[1] + "-" + parsedDateTime[2], "yyyy-MM-dd", null);
				return monthDateInitial <= dateTime && monthDateFinal >= dateTime;
			}
			catch (Exception)
			{
				return false;
			}
		}

		private Data ParseData(string str, string fileName, DateTime monthDate)
		{
			DateTime dateTime;
			// Characters 3 to 10 of the line hold the time; for example file "2013-03-05" and
			// "12:30:00" give 2013-03-05 12:30:00.
			if (str.Length < 11 || !DateTime.TryParseExact(fileName + " " + str.Substring(3, 8).Trim(), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime))
			{
				return null;
			}
			dateTime += TimeSpan.FromSeconds(GetTimeShift(str));
			// Readings that fall outside the requested month after shifting are discarded.
			if (dateTime.Year != monthDate.Year || dateTime.Month != monthDate.Month)
			{
				return null;
			}
			Data data = new Data();
			lock (_allExistingDate)
			{
				_allExistingDate.Add(new DateTime(dateTime.Year,dateTime.Month,dateTime.Day,dateTime.Hour,dateTime.Minute,0));
			}
			data.DateTime = dateTime;
			int openBrace = str.IndexOf('{');
			int closeBrace = str.IndexOf('}');
			if (openBrace == -1 || closeBrace < openBrace)
			{
				return null;
			}
			// The substring runs from the opening brace up to, but not including, the closing
			// brace, and it must split into exactly two comma-separated fields.
			string[] fields = str.Substring(openBrace, closeBrace - openBrace).Split(',');
			if (fields.Length != 2)
			{
				return null;
			}
			string[] keyAndValue = fields[0].Split(':');
			double radiation;
			// The first field must be key:value; for "{R:0.45,U:1.2}" radiation is 0.45 and
			// voltage 1.2, parsed with en-US number rules.
			if (keyAndValue.Length != 2 || !double.TryParse(keyAndValue[1].Trim(), NumberStyles.Number, new CultureInfo("en-US"), out radiation))
			{
				return null;
			}
			data.Radiation = radiation;
			keyAndValue = fields[1].Split(':');
			// If the second field is not key:value, voltage keeps its default; if it is but does
			// not parse, the whole line is rejected.
			if (keyAndValue.Length == 2)
			{
				double voltage;
				if (!double.TryParse(keyAndValue[1].Trim(), NumberStyles.Number, new CultureInfo("en-US"), out voltage))
				{
					return null;
				}
				data.RadiationInVolt = voltage;
			}
			return data;
		}

		/// <summary>
		/// Returns a shift in seconds read from the first "(a;b)" on the line. For "(3;-1200)",
		/// local gives 3 × 3600 = 10800 and solar gives -1200. A missing pair, a part count other
		/// than two, or an unparsable number gives 0.
		/// </summary>
		private int GetTimeShift(string line)
		{
			int openParen = line.IndexOf('(');
			int closeParen = line.IndexOf(')');
			int result = 0;
			if (closeParen == -1 || openParen == -1 || openParen == closeParen)
			{
				return result;
			}
			string[] shiftParts = line.Substring(openParen + 1, closeParen - openParen - 1).Split(';');
			if (shiftParts.Length != 2)
			{
				return result;
			}
			if (_typeOfTime == "local")
			{
				if (!int.TryParse(shiftParts[0], out result))
				{
					return result;
				}
				return result * 3600;
			}
			else
			{
				if (_typeOfTime != "solar")
				{
					return result;
				}
				if (!int.TryParse(shiftParts[1], out result))
				{
					return result;
				}
				return result;
			}
		}

		/// <summary>
		/// Only clears the collected times; no file or stream is held between calls.
		/// </summary>
		public void Dispose()
		{
			this._allExistingDate.Clear();
		}
	}
}
