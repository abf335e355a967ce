using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Archive.Sone;
using Xunit;

namespace Tests
{
    public class ArchiveSoneTests
    {
        private static readonly Encoding Cp1251 = Encoding.GetEncoding("windows-1251");

        // One day's record file as 009's recorder writes it: DATA/<link> - <device>/yyyy-MM-dd.YML,
        // lines "- 'HH:mm:ss'(local hours;solar seconds): {Radiation: r, Millivolt: mV}".
        private static void WriteDay(string folder, string date, params string[] readings)
        {
            Directory.CreateDirectory(folder);
            File.WriteAllLines(Path.Combine(folder, date + ".YML"),
                readings.Select(r => r.Split(' ')).Select(r => string.Format("- '{0}'(3;9000): {{Radiation: {1}, Millivolt: {2}}}", r[0], r[1], r[2])));
        }

        private static string[] Rows(string file)
        {
            return File.ReadAllLines(file, Cp1251);
        }

        [Fact]
        public void CreateArchiveWritesMinuteHourAndVodFilesFromTheRecords()
        {
            string root = Path.Combine(Path.GetTempPath(), "sone" + Guid.NewGuid().ToString("N"));
            string a = Path.Combine(root, "DATA", "Порт ttyUSB0 - SF-06 1");
            string b = Path.Combine(root, "DATA", "Порт ttyUSB1 - SF-06 2");
            WriteDay(a, "2021-03-01", "10:00:05 0.5 2", "10:00:35 0.7 3", "10:01:10 0.9 4");
            WriteDay(a, "2021-03-02", "11:30:00 1 6");
            WriteDay(b, "2021-03-01", "10:00:20 0.2 1");
            string output = Path.Combine(root, "out");
            var month = new ArchiveModel
            {
                MonthDate = new DateTime(2021, 3, 1),
                ArchiveReaders = new List<TelnerenMeteoArchiveReader>
                {
                    new TelnerenMeteoArchiveReader(new Folder(a), "A", "utc"),
                    new TelnerenMeteoArchiveReader(new Folder(b), "B", "utc")
                }
            };

            ComplexSoneArchiveCreator.CreateArchive(new List<ArchiveModel> { month }, output, "X");

            string archive = Path.Combine(output, "X202103pel");
            // The channels' column order follows whichever reader finished first.
            string[] minutes = Rows(Path.Combine(archive, "MINpel", "2021-03-01.csv"));
            bool aFirst = minutes[0].StartsWith("дата время;A ");
            Assert.Equal(aFirst ? "дата время;A кВт/м2;B кВт/м2;A мВ;B мВ;" : "дата время;B кВт/м2;A кВт/м2;B мВ;A мВ;", minutes[0]);
            Assert.Equal(aFirst ? "2021.03.01 10:00;0.6;0.2;2.5;1;" : "2021.03.01 10:00;0.2;0.6;1;2.5;", minutes[1]);
            Assert.Equal("2021.03.01 10:01;0.9;4;", minutes[2]);
            Assert.Equal(3, minutes.Length);
            string[] hours = Rows(Path.Combine(archive, "Hpel", "2021-03-01.csv"));
            Assert.Equal(aFirst ? "2021.03.01 10:00;0.7;0.2;3;1;" : "2021.03.01 10:00;0.2;0.7;1;3;", hours[1]);
            // Day 2 has no reading of B: its files hold A alone.
            Assert.Equal("2021.03.02 11:30;1;6;", Rows(Path.Combine(archive, "MINpel", "2021-03-02.csv"))[1]);
            Assert.Equal("2021.03.02 11:00;1;6;", Rows(Path.Combine(archive, "Hpel", "2021-03-02.csv"))[1]);
            // VOD: one row per day, 24 four-character hours of mean mV / 4 * 100.
            string hours0to9 = new string(' ', 40);
            Assert.Equal(new[] { "A", hours0to9 + "  75" + new string(' ', 52), new string(' ', 44) + " 150" + new string(' ', 48) },
                Rows(Path.Combine(archive, "VODpel", "A.vod")));
            Assert.Equal(new[] { "B", hours0to9 + "  25" + new string(' ', 52), new string(' ', 96) },
                Rows(Path.Combine(archive, "VODpel", "B.vod")));
            Directory.Delete(root, true);
        }

        [Theory]
        [InlineData("/home/u/bin/DATA/Порт ttyUSB0 - SF-06 №1", "Порт: ttyUSB0, Прибор: SF-06 №1")]
        [InlineData("/home/u/bin/DATA/Порт ttyUSB0, Подканал 3 - SF-08", "Порт: ttyUSB0, Подканал: 3, Прибор: SF-08")]
        public void FolderNameIsReadFromTheLastSegmentOfALinuxPath(string path, string name)
        {
            Assert.Equal(name, new Folder(path).Name);
        }
    }
}
