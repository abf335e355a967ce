/*
 * Turns one month of readings for a channel into an on-disk archive of per-minute averages,
 * per-hour averages and a month grid of hourly values. Create is the entry point. It builds the
 * folder tree first, because the folder path fields it sets are what every later file name is
 * built from. Minute and hour files are then written per day in parallel, one CSV per day and
 * type. The hourly pass also gathers each hourly average into a shared, locked list. After all
 * days finish, that list is turned into the .vod file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Archive.Sone
{
	public class SoneArchiveCreator
	{
		/// <summary>
		/// Create passes this to CreateFoldersForSone6, so only the two-argument constructor gives
		/// it a folder to work in.
		/// </summary>
		private Folder _outputFolder;
		private string _channelName = string.Empty;
		private string _stationIndex = string.Empty;
		private string _archiveFolderName = string.Empty;

		/// <summary>
		/// Full paths set by CreateFoldersForSone6; GetFilenameForArchive and CreateVodArchive read
		/// them.
		/// </summary>
		private string _averageHoursFolderName = "";
		private string _averageMinutesFolderName = "";
		private string _averageVodFolderName = "";
		
		private const string _csvFormat = ".csv";
		private const string _vodFormat = ".vod";
		
		private static string s_averageHoursFolderName = "Hpel";
		private static string s_averageMinutesFolderName = "MINpel";
		private static string s_averageVodFolderName = "VODpel";
		/// <summary>
		/// Hourly averages from every day, filled concurrently by WriteReportByHour under a lock
		/// and read by CreateVodArchive.
		/// </summary>
		private List<Data> _dataForVodArchive = new List<Data>();

		public string ArchiveFolderName
		{
			get
			{
				return _archiveFolderName;
			}
		}


		/// <summary>
		/// The station id becomes the prefix of the archive folder name.
		/// </summary>
		public SoneArchiveCreator(string stationId)
		{
			_stationIndex = stationId;
		}
		public SoneArchiveCreator(string stationId,Folder outputFolder):this(stationId)
		{
			_outputFolder = outputFolder;
		}


		public bool Create(DataInMonth data)
		{
			this._channelName = data.ChannelName;
			// Emptied so a reused creator does not carry hourly averages from a previous month
			// into this month's .vod file.
			if (this._dataForVodArchive.Count > 0)
			{
				this._dataForVodArchive.Clear();
			}
			CreateFoldersForSone6(_outputFolder, data.Date);
			
			// Only days that have readings get files; days with no data produce none.
			var listOfDay = data.Data.Select(d => d.DateTime.Day).Distinct();

			List<Data> dataList = data.Data.ToList();
			CreateAverageMinutesArchive(dataList,listOfDay);
			CreateAverageHoursArchive(dataList, listOfDay);
			return true;
		}

		/// <summary>
		/// Example: station "12" and a date in March 2013 give folder "12201303pel" under
		/// folder.Path, with subfolders Hpel, MINpel and VODpel.
		/// </summary>
		public void CreateFoldersForSone6(Folder folder, DateTime date)
		{
			string yearMonth = date.ToString("yyyyMM");
			_archiveFolderName = _stationIndex + yearMonth + "pel";
			_archiveFolderName = Path.Combine(folder.Path, _archiveFolderName);
			// The month folder is kept if it already exists, but its three subfolders are rebuilt
			// below.
			CreateDirectory(_archiveFolderName);

			_averageHoursFolderName = Path.Combine(_archiveFolderName, s_averageHoursFolderName);
			// Any earlier contents of the subfolder are wiped, so the append-mode writers start
			// from empty files.
			CreateDirectroryAgain(_averageHoursFolderName);

			_averageMinutesFolderName = Path.Combine(_archiveFolderName, s_averageMinutesFolderName);
			CreateDirectroryAgain(_averageMinutesFolderName);

			_averageVodFolderName = Path.Combine(_archiveFolderName, s_averageVodFolderName);
			CreateDirectroryAgain(_averageVodFolderName);
		}

		private void CreateDirectory(string folderPath)
		{
			if (!Directory.Exists(folderPath))
			{
				Directory.CreateDirectory(folderPath);
			}
		}
		private void CreateDirectroryAgain(string folderPath)
		{
			if (Directory.Exists(folderPath))
			{
				// Recursive delete removes all files and subfolders before recreating the folder.
				Directory.Delete(folderPath, true);
			}
			Directory.CreateDirectory(folderPath);
		}


		/// <summary>
		/// Archive creation by minute
		/// </summary>
		private void CreateAverageMinutesArchive(List<Data> dataForMonth, IEnumerable<int> listOfDay)
		{
			// Up to 8 days run at once; each day writes only its own CSV, so no file is shared
			// between workers.
			var parallelOptions = new ParallelOptions { MaxDegreeOfParallelism = 8 };
			Parallel.ForEach(listOfDay, parallelOptions, day =>
				                                   {
					                                   // Sorting by time is required: WriteReportByMinute
					                                   // scans the list in order and stops at the first
					                                   // later entry.
					                                   List<Data> dayList = dataForMonth.Where(d => d.DateTime.Day == day).OrderBy(d => d.DateTime).ToList();
					                                   Data item = dayList.FirstOrDefault();
					                                   if (item == null)
					                                   {
						                                   return;
					                                   }
					                                   string fileName = GetFilenameForArchive(item.DateTime.ToString("yyyy-MM-dd"), TypeOfArchive.Minutes);
					                                   WriteReportByMinute(dayList, fileName);
				                                   });
		}

		/// <summary>
		/// Making of data files for Minutes
		/// </summary>
		/// <param name="dayList"></param>
		/// <param name="filename"></param>
		private void WriteReportByMinute(List<Data> dayList, string filename)
		{
			// Walks all 1440 minutes of the day. For each minute it collects the readings stamped
			// with that hour and minute, averages them, and appends one line. Minutes with no
			// readings are skipped.
			int[] hours = Enumerable.Range(0, 24).ToArray();
			int[] minutes = Enumerable.Range(0, 60).ToArray();
			List<Data> temp = new List<Data>();
			temp.Capacity = 45;
			int startValue = 0;
			int dayListCount = dayList.Count;
			foreach (int hour in hours)
			{
				foreach (int minute in minutes)
				{
					// Scanning resumes from the last matched index rather than 0, so the whole day
					// is crossed roughly once rather than once per minute.
					for (int i = startValue; i < dayListCount; i++)
					{
						if (dayList[i].DateTime.Hour >= hour)
						{
							if (dayList[i].DateTime.Hour == hour)
							{
								if (dayList[i].DateTime.Minute < minute)
								{
									// Entries earlier in this hour than the current minute are
									// skipped without stopping the scan.
									continue;
								}
							}
							if (dayList[i].DateTime.Hour == hour && dayList[i].DateTime.Minute == minute)
							{
								temp.Add(dayList[i]);
								// Points at the last reading taken; on the next minute that entry
								// is skipped as earlier and the scan moves on.
								startValue = i;
							}
							if (dayList[i].DateTime.Hour > hour)
							{
								// The list is sorted, so once an entry lies past the current hour
								// or minute nothing further can match.
								break;
							}
							if (dayList[i].DateTime.Hour == hour)
							{
								if (dayList[i].DateTime.Minute > minute)
								{
									break;
								}
							}
						}
					}
					// temp is only non-empty here, so GetAverageDataItem never averages an empty
					// sequence.
					if (temp.Count != 0)
					{
						Data averageDataItem = GetAverageDataItem(temp, TypeOfArchive.Minutes);
						WriteDataToFile(filename, averageDataItem);
						temp.Clear();
					}
				}
			}
		}

		/// <summary>
		/// Creation of the average value
		/// </summary>
		/// <param name="data"></param>
		/// <param name="typeOfArchive"></param>
		/// <returns></returns>
		private Data GetAverageDataItem(IEnumerable<Data> data,TypeOfArchive typeOfArchive)
		{
			// The timestamp comes from the first item with its lower fields zeroed. A first
			// reading at 10:23:45 gives 10:00:00 for Hours and 10:23:00 for Minutes. Sub-second
			// parts are kept.
			DateTime dt = DateTime.Now;
			if (typeOfArchive == TypeOfArchive.Hours)
			{
				dt = data.First().DateTime;
				dt = dt.AddMinutes(-data.First().DateTime.Minute);
				dt = dt.AddSeconds(-data.First().DateTime.Second);
			}
			if (typeOfArchive == TypeOfArchive.Minutes)
			{
				dt = data.First().DateTime;
				dt = dt.AddSeconds(-data.First().DateTime.Second);
			}
			// Radiation and voltage are plain arithmetic means of every item passed in.
			return new Data()
				                       {
					                       DateTime = dt,
					                       Radiation = data.Select(x => x.Radiation).Average(),
					                       RadiationInVolt = data.Select(x => x.RadiationInVolt).Average()
				                       };
		}
		/// <summary>
		/// Архивация данных по часам
		/// </summary>
		/// <param name="dataForMonth"></param>
		/// <param name="listOfDay"></param>
		private void CreateAverageHoursArchive(List<Data> dataForMonth, IEnumerable<int> listOfDay)
		{
			// Up to 4 days run at once; each writes its own CSV, while the shared VOD list is
			// guarded by a lock.
			var parallelOptions = new ParallelOptions { MaxDegreeOfParallelism = 4 };
			Parallel.ForEach(listOfDay, parallelOptions, day =>
				                                   {
					                                   List<Data> dayList = dataForMonth.Where(d => d.DateTime.Day == day).OrderBy(d => d.DateTime).ToList();
					                                   string fileName = GetFilenameForArchive(dayList.FirstOrDefault().DateTime.ToString("yyyy-MM-dd"),TypeOfArchive.Hours);
					                                   WriteReportByHour(dayList, fileName);
				                                   });
			// Parallel.ForEach returns only after every day has finished, so the VOD list is
			// complete here.
			CreateVodArchive();
		}

		/// <summary>
		/// Making of data files for Hours
		/// </summary>
		/// <param name="dayList"></param>
		/// <param name="filename"></param>
		private void WriteReportByHour(List<Data> dayList, string filename)
		{
			// Collects every reading of each hour, resuming from the last matched index, and
			// writes one averaged line per hour that has readings.
			int[] hours = Enumerable.Range(0, 24).ToArray();
			List<Data> temp = new List<Data>();
			temp.Capacity = 40*60;
			int startValue = 0;
			int dayListCount = dayList.Count; 
			foreach (int hour in hours)
			{
				for (int i = startValue; i < dayListCount; i++)
				{
					if (dayList[i].DateTime.Hour >= hour)
					{
						if (dayList[i].DateTime.Hour == hour)
						{
							temp.Add(dayList[i]);
							startValue = i;
						}
						if (dayList[i].DateTime.Hour > hour)
						{
							break;
						}
					}
				}
				if (temp.Count != 0)
				{
					Data averageDataItem = GetAverageDataItem(temp, TypeOfArchive.Hours);
					// Days run on several threads, and List<T> is not safe for concurrent Add.
					lock (_dataForVodArchive)
					{
						_dataForVodArchive.Add(averageDataItem);
					}
					WriteDataToFile(filename, averageDataItem);
					temp.Clear();
				}
				
			}
		}

		/// <summary>
		/// Creation of archive for vod files where data averaged by month.(It is considered with what data archive was opened.For example, if it is 31.02.2013 then 29 day count in our month)
		/// </summary>
		private void CreateVodArchive()
		{
			string filename = _channelName + _vodFormat;
			// Writes the channel name without a newline, so the first row of cells written below
			// continues on the same line.
			StreamWriter firstLine = new StreamWriter(Path.Combine(_averageVodFolderName, filename), true, Encoding.GetEncoding("windows-1251"));
			firstLine.Write(_channelName);
			firstLine.Close();

			List<Data> listForVod = _dataForVodArchive.OrderBy(d => d.DateTime).ToList();
			string spaceString = "    ";
			// Null if no hourly averages were collected, and then only the channel name is written.
			var dt = _dataForVodArchive.FirstOrDefault();
			if (dt == null) return;
			// The number of rows comes from the month of the first collected average.
			int count = DateTime.DaysInMonth(dt.DateTime.Year, dt.DateTime.Month);
			StringBuilder sb = new StringBuilder();
			for (int day = 0; day <= count; day++)
			{
				for (int hour = 0; hour < 24; hour++)
				{
					// The first value found for that day and hour is used; a value of 0, including
					// no value at all, is written as four spaces.
					double radiationInVolt = _dataForVodArchive.Where(i => i.DateTime.Day == day && i.DateTime.Hour == hour).Select(x => x.RadiationInVolt).FirstOrDefault();
					if (radiationInVolt==0)
					{
						sb.Append(spaceString);
					}
					else
					{
						// Example: 1.5 becomes 37.5, which "#0" formats as "38" and PadLeft turns
						// into "  38"; every cell is four characters, giving 24 cells per row.
						radiationInVolt = Math.Round((radiationInVolt / 4) * 100, 2);
						sb.Append(radiationInVolt.ToString("#0").PadLeft(4));
					}
				}
				// The file is reopened in append mode for each row, so rows accumulate after the
				// header.
				StreamWriter nextLine = new StreamWriter(Path.Combine(_averageVodFolderName, filename), true, Encoding.GetEncoding("windows-1251"));
				nextLine.WriteLine(sb);
				sb.Clear();
				nextLine.Close();
			}
		}

		/// <summary>
		/// Создание имени файла.
		/// Имя создается в зависимости от типа архива
		/// </summary>
		private string GetFilenameForArchive(string name, TypeOfArchive typeOfArchive)
		{
			// Hours and Minutes map to their subfolders; TypeOfArchive has no other value.
			string folderName=string.Empty;
			switch (typeOfArchive)
			{
				case TypeOfArchive.Hours:
					folderName = _averageHoursFolderName;
					break;
				case TypeOfArchive.Minutes:
					folderName = _averageMinutesFolderName;
					break;
			}
			try
			{
				string reportFile = Path.Combine(folderName, name + _csvFormat);
				// Creating the file here writes its header before any data line is appended.
				CreateFileForAverageValues(reportFile);
				return reportFile;
			}
			catch (Exception e)
			{
				// The message goes to the console, and the exception is then rethrown unchanged.
				Console.WriteLine(e.Message);
				throw;
			}
		}

		/// <summary>
		/// Making of file for records
		/// </summary>
		/// <param name="filename"></param>
		private void CreateFileForAverageValues(string filename)
		{
			//Создать заголовочную информацию (при создании файла)
			if (!File.Exists(filename))
			{
				// The header names a date-time column and two columns for the channel, one in
				// kW/m2 and one in mV.
				StreamWriter sw = new StreamWriter(filename, true, Encoding.GetEncoding("windows-1251"));
				sw.WriteLine(@"дата время; " + _channelName + @" кВт/м2; " + _channelName + @" мВ;");
				sw.Close();
			}
		}

		/// <summary>
		/// Write of data to file
		/// </summary>
		/// <param name="filename"></param>
		/// <param name="data"></param>
		private void WriteDataToFile(string filename, Data data)
		{
			// The header check is repeated so that a file missing at this point still gets a
			// header. Each call then opens the file, appends one line and closes it.
			CreateFileForAverageValues(filename);
			using (StreamWriter sw = new StreamWriter(filename, true, Encoding.GetEncoding("windows-1251")))
			{
				sw.WriteLine(data.ToString());
			}	
		}

		private enum TypeOfArchive
		{
			Hours,
			Minutes,
		}

	}
}
