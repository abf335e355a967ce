/*
 * Builds minute-averaged and hour-averaged CSV files per day and one VOD file per channel, month
 * by month, from every channel's readings. For each month it creates the folder tree, loads each
 * reader's data in parallel, records where each day starts and ends in every channel's readings,
 * and fills an empty day-by-hour matrix per channel. Each day, up to three at a time, then gets a
 * minute file and an hour file, read through per-channel enumerators positioned by those day
 * indexes. The hour pass also fills the matrix, which is written out once all days are done, and
 * everything is released before the next month.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Archive.Sone
{
    public static class ComplexSoneArchiveCreator
    {
        /// <summary>
        /// Fixed loop ranges: every day is scanned as 24 hours and, for minute files, as 60 minutes
        /// per hour.
        /// </summary>
        private static int[] _hours = Enumerable.Range(0, 24).ToArray();
        private static int[] _minutes = Enumerable.Range(0, 60).ToArray();
        private static string _csvFormat = ".csv";
        private static string _vodFormat = ".vod";
        /// <summary>
        /// Field separator for all CSV output; a blank cell is just this character.
        /// </summary>
        private static char _delimiter = ';';

        /// <summary>
        /// At most three days are written at once.
        /// </summary>
        private static ParallelOptions _options = new ParallelOptions { MaxDegreeOfParallelism = 3 };
        /// <summary>
        /// Shared static list of the days seen in the current month. It is filled while the day
        /// indexes are built and cleared before and after each month, so CreateArchive must never
        /// run twice at the same time.
        /// </summary>
        private static List<int> _listOfDays = new List<int>();

        /// <summary>
        /// Consumes its inputs: the readers are disposed, and both the per-month reader lists and
        /// archiveReadersByMonthes are empty on return.
        /// </summary>
        public static void CreateArchive(
            List<ArchiveModel> archiveReadersByMonthes,
            string selectedFolder,
            string actinIndex)
        {
            // Channel name to day to hour to a four-character VOD cell; created once, filled per
            // month and cleared after each month's VOD files are written.
            Dictionary<string, Dictionary<int, Dictionary<int, string>>> soneMatrix =
                new Dictionary<string, Dictionary<int, Dictionary<int, string>>>();

            foreach (ArchiveModel monthArchiveReaders in archiveReadersByMonthes)
            {
                DateTime month = monthArchiveReaders.MonthDate;
                // A call that ended in an exception leaves its days behind.
                _listOfDays.Clear();

                // Building the folders deletes any earlier output for this month, so the files
                // appended below start empty.
                ArchiveFolder archiveFolder = new FolderBuilder(folderName: selectedFolder,
                    actinIndex: actinIndex,
                    year: month.Year.ToString(),
                    month: month.Month.ToString("D2"))
                    .CreateRootFolder()
                    .CreateFolderForHours()
                    .CreateFolderForMinutes()
                    .CreateFolderForSone()
                    .Build();

                //collecting beams collection for current month archive files
                List<DataInMonth> monthData = LoadMonthDataByArchiveReaders(monthArchiveReaders);

                //dictionary with need indexes
                //Dictionary with dictionaries such that:
                //first key is channelName, value is a dictionary;
                //         second key is Day, value is instance of DayIndex class which contains:
                //                  Start, End indexes for current day (from Start to End we would write lines to the csv file)
                Dictionary<string, Dictionary<int, DayIndex>> dict = GetCollectionIndexesDictionaryWhichGroupingByChannelAndDay(monthData);
                // The channels add their days in turn; the files and VOD rows go by date.
                _listOfDays.Sort();

                // Must come after the day list is built and sorted, since every channel gets a row
                // for each listed day.
                FillSoneMatrix(soneMatrix, monthData);
                //writing lines to file by minutes
                Parallel.ForEach(_listOfDays, _options, day =>
                {
                    // Month March 2021 and day 5 give 2021-03-05.csv in the minute folder; the
                    // hour file below uses the same name in its own folder.
                    string minutesFilename = Path.Combine(
                    archiveFolder.FolderForMinutes,
                    month.Year + "-" + month.Month.ToString("D2") + "-" + day.ToString("D2") + _csvFormat);

                    // Header columns follow monthData, the same order in which GroupIteratorsByDay
                    // adds enumerators, so each value lands under its channel.
                    AddHeaderToFile(minutesFilename, monthData);
                    var enumeratorsDictionary = GroupIteratorsByDay(monthData, dict, day);

                    IterateByMinutes(minutesFilename, month, day, enumeratorsDictionary);

                    //освобождение перечислителей
                    foreach (DayIndex dayIndex in enumeratorsDictionary.Keys)
                    {
                        // Each day builds its own enumerators, so disposing them leaves the days
                        // still running untouched.
                        enumeratorsDictionary[dayIndex].Dispose();
                    }

                    enumeratorsDictionary.Clear();

                    //сбросить индексы дней до начального состояния
                    ResetToStartIndexes(dict, day);

                    //writing lines to file by hours
                    string hoursFilename = Path.Combine(
                        archiveFolder.FolderForHours,
                        month.Year + "-" + month.Month.ToString("D2") + "-" + day.ToString("D2") + _csvFormat);

                    AddHeaderToFile(hoursFilename, monthData);

                    // The minute pass moved each DayIndex.Current forward through its day; the
                    // reset above puts it back at Start, otherwise the hour pass would find no
                    // readings.
                    enumeratorsDictionary = GroupIteratorsByDay(monthData, dict, day);

                    // Besides writing the hour file, this fills this day's matrix cells for every
                    // hour that has readings.
                    IterateByHours(hoursFilename, month, day, enumeratorsDictionary, soneMatrix);

                    //освобождение перечислителей
                    foreach (DayIndex dayIndex in enumeratorsDictionary.Keys)
                    {
                        enumeratorsDictionary[dayIndex].Dispose();
                    }

                    enumeratorsDictionary.Clear();
                });

                //writing lines to file by VOD

                WriteSoneArchive(archiveFolder.FolderForSone, soneMatrix);

                // Emptied only after the VOD files are written; the next month refills it from its
                // own day list.
                soneMatrix.Clear();
                //освобождение коллекций с данными

                foreach (DataInMonth data in monthData)
                {
                    // Empties each channel's bag so the month's readings are dropped before the
                    // next month is loaded.
                    data.Dispose();
                }

                monthData.Clear();

                //освобождение считывателей
                foreach (TelnerenMeteoArchiveReader reader in monthArchiveReaders.ArchiveReaders)
                {
                    // Readers are disposed here, so the caller must not use them after
                    // CreateArchive.
                    reader.Dispose();
                }

                monthArchiveReaders.ArchiveReaders.Clear();
                _listOfDays.Clear();
            }

            archiveReadersByMonthes.Clear();
        }

        private static List<DataInMonth> LoadMonthDataByArchiveReaders(ArchiveModel monthArchiveReaders)
        {
            List<DataInMonth> monthData = new List<DataInMonth>();

            // One task per reader; a month with no readers sets this to 0, which ParallelOptions
            // rejects with an exception.
            ParallelOptions options = new ParallelOptions { MaxDegreeOfParallelism = monthArchiveReaders.ArchiveReaders.Count };
            Parallel.ForEach(monthArchiveReaders.ArchiveReaders, options, archiveReader =>
            {
                DataInMonth dataMonth = archiveReader.GetData(monthArchiveReaders.MonthDate);
                // Each channel's readings are reordered before indexing, which takes positions
                // from the bag's enumeration order.
                dataMonth.OrderByDateTime();
                // The lock is needed because List<T>.Add is not thread-safe and several readers
                // can finish at once.
                lock (monthData)
                {
                    // Channels are added in the order their readers finish, so column order can
                    // change between runs; within one run, header, rows and VOD files all use this
                    // same list.
                    monthData.Add(dataMonth);
                }
            });

            return monthData;
        }

        /// <summary>
        /// Walks each channel's readings once in enumeration order and records, for every day, the
        /// positions where its run of readings starts and ends, adding each day met to the shared
        /// day list. For readings on days 1, 1, 2, 2, 2 it gives day 1 Start 0 End 2 and day 2
        /// Start 2 End 5. A day whose readings do not form one run is met twice, and the second Add
        /// for it throws.
        /// </summary>
        private static Dictionary<string, Dictionary<int, DayIndex>> GetCollectionIndexesDictionaryWhichGroupingByChannelAndDay(List<DataInMonth> monthData)
        {
            Dictionary<string, Dictionary<int, DayIndex>> dict = new Dictionary<string, Dictionary<int, DayIndex>>();

            foreach (DataInMonth channelData in monthData)
            {
                // Channels with no data get no entry.
                if (channelData.Data.Count == 0) continue; 
                
                Data currentData = null;
                IEnumerator<Data> enumerator = channelData.Data.GetEnumerator();
                int indexOfDataInMonth = 0;
                Data dataToChecks = null;
                
                dict.Add(channelData.ChannelName, new Dictionary<int, DayIndex>());

                while (enumerator.MoveNext())
                {
                    dataToChecks = enumerator.Current;
                    // A reading on the same day as the previous one only advances the position.
                    if (currentData != null && currentData.DateTime.Day == dataToChecks.DateTime.Day)
                    {
                        indexOfDataInMonth++;
                        continue;
                    }

                    // The day list is shared by all channels, so a day that any channel has is
                    // written for all of them.
                    if (!_listOfDays.Contains(dataToChecks.DateTime.Day))
                    {
                        _listOfDays.Add(dataToChecks.DateTime.Day);
                    }

                    //create dayIndex for current day in Data list having indx = current...
                    DayIndex dayIndex = new DayIndex()
                    {
                        ChannelName = channelData.ChannelName,
                        Start = indexOfDataInMonth,
                        Current = indexOfDataInMonth,
                        End = -1
                    };

                    //add current day index to dictionary dict(by channel name and day)....
                    dict[channelData.ChannelName].Add(dataToChecks.DateTime.Day, dayIndex);

                    //if currentData = null then we have initial data...
                    //if currentData is not null then we have dateTime... And if currentData`s day is not dataToChecks day...
                    //after adding new dayIndex = we should add last index to previose dayIndex...

                    if (currentData != null
                        && dict[channelData.ChannelName].ContainsKey(currentData.DateTime.Day))
                    {
                        // The previous day ends where this day starts.
                        dict[channelData.ChannelName][currentData.DateTime.Day].End = indexOfDataInMonth;
                    }

                    currentData = dataToChecks;
                    indexOfDataInMonth++;
                }

                if (currentData != null &&
                    dict[channelData.ChannelName].ContainsKey(currentData.DateTime.Day) &&
                    dict[channelData.ChannelName][currentData.DateTime.Day].End == -1)
                {
                    // The last day's run ends at the count of readings.
                    dict[channelData.ChannelName][currentData.DateTime.Day].End = channelData.Data.Count;
                }
            }

            return dict;
        }

        /// <summary>
        /// Gives every channel in monthData, including ones with no readings, a row for each listed
        /// day with 24 cells of four spaces, so an hour without readings stays blank in the VOD
        /// file. Channel names must be unique, since Add throws on a repeat.
        /// </summary>
        private static void FillSoneMatrix(
            Dictionary<string, Dictionary<int, Dictionary<int, string>>> soneMatrix,
            List<DataInMonth> monthData)
        {
            foreach (DataInMonth channelData in monthData)
            {
                Dictionary<int, Dictionary<int, string>> dict = new Dictionary<int, Dictionary<int, string>>();
                foreach (int day in _listOfDays)
                {                    
                    Dictionary<int, string> hourAndVod = new Dictionary<int, string>();

                    foreach (int hour in _hours)
                    {
                        hourAndVod.Add(hour, "    ");
                    }

                    dict.Add(day, hourAndVod);
                }

                soneMatrix.Add(channelData.ChannelName, dict);
            }
        }

        /// <summary>
        /// Appends one header line: date-time, then radiation columns for all channels, then
        /// voltage columns, each ended by the delimiter, e.g. "дата время;A кВт/м2;B кВт/м2;A мВ;B
        /// мВ;".
        /// </summary>
        private static void AddHeaderToFile(string filename, List<DataInMonth> monthData)
        {
            StringBuilder header = new StringBuilder();
            header.Append(string.Format("дата время{0}", _delimiter));

            foreach (DataInMonth channelData in monthData)
            {
                header.Append(string.Format("{0} кВт/м2{1}", channelData.ChannelName, _delimiter));
            }

            foreach (DataInMonth channelData in monthData)
            {
                header.Append(string.Format("{0} мВ{1}", channelData.ChannelName, _delimiter));
            }

            using (System.IO.StreamWriter streamWriter = new StreamWriter(filename, true, Encoding.GetEncoding("windows-1251")))
            {
                streamWriter.WriteLine(header.ToString());
            }
        }

        /// <summary>
        /// A channel with no entry for this day gets an empty range, so that its columns stay in
        /// place. Each enumerator is moved Start+1 times so that Current is the element at index
        /// Start.
        /// </summary>
        private static Dictionary<DayIndex, IEnumerator<Data>> GroupIteratorsByDay(List<DataInMonth> monthData, Dictionary<string, Dictionary<int, DayIndex>> dict, int day)
        {
            Dictionary<DayIndex, IEnumerator<Data>> enumeratorsDictionary = new Dictionary<DayIndex, IEnumerator<Data>>();

            foreach (DataInMonth channelData in monthData)
            {
                Dictionary<int, DayIndex> days;
                DayIndex dayIndex;
                if (!dict.TryGetValue(channelData.ChannelName, out days) || !days.TryGetValue(day, out dayIndex))
                    dayIndex = new DayIndex() { ChannelName = channelData.ChannelName };

                // Each call takes a fresh enumerator, so the minute and hour passes each start
                // from the beginning of the data.
                IEnumerator<Data> enumerator = channelData.Data.GetEnumerator();
                // A channel lacking this day has Start 0 and End 0: the loop moves once, and
                // GetValuesForLine then reads nothing for it.
                for (int pos = 0; pos <= dayIndex.Start; pos++)
                {
                    enumerator.MoveNext();
                }

                // Keys are the DayIndex objects themselves, so GetValuesForLine updates the same
                // Current that ResetToStartIndexes later restores.
                enumeratorsDictionary.Add(dayIndex, enumerator);
            }

            return enumeratorsDictionary;
        }

        /// <summary>
        /// Writes one line for each of the 1440 minutes of the day in which at least one channel
        /// has a reading, opening and appending to the file per line. A line looks like "2021.03.05
        /// 07:15;0.1234;;12.5;;", with radiation cells first, then voltage cells.
        /// </summary>
        private static void IterateByMinutes(string filename, DateTime month, int day, Dictionary<DayIndex, IEnumerator<Data>> enumeratorsDictionary)
        {
            foreach (int hour in _hours)
            {
                foreach (int minute in _minutes)
                {
                    //getting values by each channel using current day and time
                    Value values = GetValuesForLine(hour, minute, enumeratorsDictionary);

                    //if having empty lines we will not write an empty line
                    if (!string.IsNullOrWhiteSpace(values.Radiation.Trim(_delimiter)) ||
                        !string.IsNullOrWhiteSpace(values.Voltage.Trim(_delimiter)))
                    {
                        // Reached only when some channel had a reading, since a line of blank
                        // cells trims down to nothing.
                        StringBuilder line = new StringBuilder();
                        line.Append(month.Year.ToString("D4") + "." +
                                    month.Month.ToString("D2") + "." +
                                    day.ToString("D2") +
                                    string.Format(" {0}:{1}{2}", hour.ToString("D2"), minute.ToString("D2"), _delimiter) +
                                    values.Radiation +
                                    values.Voltage);

                        using (StreamWriter streamWriter = new StreamWriter(filename, true, Encoding.GetEncoding("windows-1251")))
                        {
                            streamWriter.WriteLine(line.ToString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Averages each channel's readings within one minute, reading forward from its
        /// DayIndex.Current and storing where to resume for the next call. A reading later than the
        /// minute ends the scan, so the method relies on a day's readings coming in ascending time
        /// order.
        /// </summary>
        private static Value GetValuesForLine(int hour, int minute, Dictionary<DayIndex, IEnumerator<Data>> enumeratorsDictionary)
        {
            StringBuilder radiationValuesInLine = new StringBuilder();
            StringBuilder voltageValuesInLine = new StringBuilder();

            foreach (var pair in enumeratorsDictionary)
            {
                List<Data> tempData = new List<Data>();
                tempData.Capacity = 45;
                // pos tracks the index of the enumerator's current element, so Current and the
                // enumerator stay in step between calls.
                int pos = pair.Key.Current;

                //максимально 45 измерений в минуту
                for (bool moved = true; moved && pos < pair.Key.End; moved = pair.Value.MoveNext(), pos++)
                {
                    // The loop stops at End or once MoveNext reports no more items, and readings
                    // earlier than the minute are passed over.
                    Data current = pair.Value.Current;
                    if (current.DateTime.Hour == hour && current.DateTime.Minute == minute)
                    {
                        tempData.Add(current);
                        // A match moves the resume point past it; after a match on the day's last
                        // reading, Current equals End and later calls read nothing.
                        pair.Key.Current = pos + 1;
                    }
                    else if (current.DateTime.Hour > hour || current.DateTime.Hour == hour && current.DateTime.Minute > minute)
                    {
                        // A later reading is left in place so the next minute's call starts on it.
                        pair.Key.Current = pos;
                        moved = false;
                        break;
                    }
                }

                if (tempData.Count != 0)
                {
                    double radiation = 0, voltage = 0;
                    for (int i = 0; i < tempData.Count; i++)
                    {
                        // Plain means: radiation readings 0.5 and 0.7 in one minute give 0.6.
                        radiation += tempData[i].Radiation;
                        voltage += tempData[i].RadiationInVolt;
                    }

                    radiation = radiation / tempData.Count;
                    // Radiation is written with up to four decimals and voltage with up to three,
                    // each followed by the delimiter. A channel with no readings adds empty cells.
                    radiationValuesInLine.Append(string.Format("{0}{1}", string.Format("{0:0.####}", radiation), _delimiter));

                    voltage = voltage / tempData.Count;
                    voltageValuesInLine.Append(string.Format("{0}{1}", string.Format("{0:0.###}", voltage), _delimiter));

                    tempData.Clear();
                }
                else
                {
                    radiationValuesInLine.Append(_delimiter);
                    voltageValuesInLine.Append(_delimiter);
                }
            }

            return new Value()
            {
                Radiation = radiationValuesInLine.ToString(),
                Voltage = voltageValuesInLine.ToString()
            };
        }

        /// <summary>
        /// Puts Current back to Start for this day in every channel; other days' DayIndex objects,
        /// which parallel days may be using, are left alone.
        /// </summary>
        private static void ResetToStartIndexes(Dictionary<string, Dictionary<int, DayIndex>> dict, int day)
        {
            foreach (var channel in dict.Keys)
            {
                foreach (var dayKey in dict[channel].Keys.Where(d => d == day))
                {
                    dict[channel][dayKey].Current = dict[channel][dayKey].Start;
                }
            }
        }

        /// <summary>
        /// Works like IterateByMinutes but writes one line per hour, stamped at minute 00, e.g.
        /// "2021.03.05 07:00;...".
        /// </summary>
        private static void IterateByHours(
            string hoursFilename, 
            DateTime month, 
            int day, 
            Dictionary<DayIndex, 
            IEnumerator<Data>> enumeratorsDictionary,
            Dictionary<string, Dictionary<int, Dictionary<int, string>>> soneMatrix)
        {
            foreach (int hour in _hours)
            {
                //getting values by each channel using current day and time
                Value values = GetValuesForLine(hour, enumeratorsDictionary, soneMatrix, day);

                //if having empty lines we will not write an empty line
                if (!string.IsNullOrWhiteSpace(values.Radiation.Trim(_delimiter)) ||
                    !string.IsNullOrWhiteSpace(values.Voltage.Trim(_delimiter)))
                {
                    StringBuilder line = new StringBuilder();
                    line.Append(month.Year.ToString("D4") + "." +
                                month.Month.ToString("D2") + "." +
                                day.ToString("D2") +
                                string.Format(" {0}:00{1}", hour.ToString("D2"), _delimiter) +
                                values.Radiation +
                                values.Voltage);

                    using (StreamWriter streamWriter = new StreamWriter(hoursFilename, true, Encoding.GetEncoding("windows-1251")))
                    {
                        streamWriter.WriteLine(line.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Hourly version of the minute averaging, with the same resume rule, which also records a
        /// VOD cell for each channel and hour.
        /// </summary>
        private static Value GetValuesForLine(
            int hour, 
            Dictionary<DayIndex, IEnumerator<Data>> enumeratorsDictionary, 
            Dictionary<string, Dictionary<int, Dictionary<int, string>>> soneMatrix,
            int day)
        {
            StringBuilder radiationValuesInLine = new StringBuilder();
            StringBuilder voltageValuesInLine = new StringBuilder();

            foreach (var pair in enumeratorsDictionary)
            {
                List<Data> tempData = new List<Data>();
                // Room for 45 readings a minute over 60 minutes.
                tempData.Capacity = 2700;
                int pos = pair.Key.Current;

                for (bool moved = true; moved && pos < pair.Key.End; moved = pair.Value.MoveNext(), pos++)
                {
                    Data current = pair.Value.Current;
                    if (current.DateTime.Hour == hour)
                    {
                        tempData.Add(current);
                        pair.Key.Current = pos + 1;
                    }
                    else if (current.DateTime.Hour > hour)
                    {
                        pair.Key.Current = pos;
                        moved = false;
                        break;
                    }
                }

                if (tempData.Count != 0)
                {
                    double radiation = 0d, voltage = 0d;
                    for (int i = 0; i < tempData.Count; i++)
                    {
                        radiation += tempData[i].Radiation;
                        voltage += tempData[i].RadiationInVolt;
                    }

                    radiation = radiation / tempData.Count;
                    radiationValuesInLine.Append(string.Format("{0}{1}", string.Format("{0:0.####}", radiation), _delimiter));

                    voltage = voltage / tempData.Count;
                    voltageValuesInLine.Append(string.Format("{0}{1}", string.Format("{0:0.###}", voltage), _delimiter));

                    tempData.Clear();

                    // The mean voltage is divided by 4 and scaled by 100: 10.37 gives 259.25,
                    // written as " 259". A value of 10000 or more takes five characters.
                    double result = System.Math.Round((voltage / 4d) * 100, 2);
                    // Only an existing day and hour cell is overwritten, so the matrix keeps one
                    // entry per listed day and hour.
                    soneMatrix[pair.Key.ChannelName][day][hour] = result.ToString("#0").PadLeft(4);
                }
                else
                {
                    radiationValuesInLine.Append(_delimiter);
                    voltageValuesInLine.Append(_delimiter);
                }
            }

            return new Value()
            {
                Radiation = radiationValuesInLine.ToString(),
                Voltage = voltageValuesInLine.ToString()
            };
        }

        /// <summary>
        /// Writes one .vod file per channel, named after it, in the VOD folder: the channel name on
        /// the first line, then one line per day holding the 24 four-character hour cells, 96
        /// characters in all.
        /// </summary>
        private static void WriteSoneArchive (string folderForSone, Dictionary<string, Dictionary<int, Dictionary<int, string>>> soneMatrix)
        {
            foreach (string channel in soneMatrix.Keys)
            {
                using (StreamWriter streamWriter = new StreamWriter(Path.Combine(folderForSone, channel + _vodFormat), true, Encoding.GetEncoding("windows-1251")))
                {
                    StringBuilder stringBuilder = new StringBuilder();
                    streamWriter.WriteLine(channel);

                    foreach (int day in soneMatrix[channel].Keys)
                    {
                        foreach (int hour in soneMatrix[channel][day].Keys)
                        {
                            stringBuilder.Append(soneMatrix[channel][day][hour]);
                        }

                        streamWriter.WriteLine(stringBuilder.ToString());
                        // Cleared so each day's line holds only that day's cells.
                        stringBuilder.Clear();
                    }
                }
            }
        }
    }
}
