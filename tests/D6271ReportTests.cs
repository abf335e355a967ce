using System;
using System.IO;
using System.Linq;
using CYVENIA.Meteo.D6271;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test gets its own folder of day files, so parsed tables never mix data from other
    /// tests.
    /// </summary>
    public class D6271ReportTests
    {
        // Records as CYVENIA.Meteo.Service's DataRecorder writes them: UTC time, (local offset in hours; solar shift in seconds).
        static string Folder()
        {
            // A new GUID-named folder for each call, so parallel tests never share files.
            string folder = Path.Combine(Path.GetTempPath(), "d6271-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // 5 March: twelve readings at 10 h (100..210, mean 155), one line without the key, twelve at 22 h.
            var lines = Enumerable.Range(0, 12).Select(i => string.Format("- '10:{0:00}:00'(3;600): {{RadiationQ: 7, RadiationD: 8, Radiation: {1}, Millivolt: 1.5}}", i, 100 + 10 * i))
                .Concat(new[] { "- '10:30:00'(3;600): {Millivolt: 1.5}" })
                .Concat(Enumerable.Range(0, 12).Select(i => string.Format("- '22:{0:00}:00'(3;600): {{Radiation: 20, Millivolt: 0.2}}", i)));
            File.WriteAllLines(Path.Combine(folder, "2024-03-05.YML"), lines);
            // 15 March: eleven readings of 50 at 10 h.
            File.WriteAllLines(Path.Combine(folder, "2024-03-15.YML"),
                Enumerable.Range(0, 11).Select(i => string.Format("- '10:{0:00}:00'(3;600): {{Radiation: 50, Millivolt: 0.5}}", i)));
            return folder;
        }

        [Fact]
        public void ParseDataGivesHourlyMeansWithDecadeAndMonthSums()
        {
            var table = new YmlParser(Folder(), "Radiation", "utc").ParseData(new DateTime(2024, 3, 20));
            // Hour columns are the hour plus one: 10 h lands in column 11 and 22 h in column 23.
            Assert.Equal(155, table.Days[5][11]);
            Assert.Equal(20, table.Days[5][23]);
            // The day's sum over hours: 155 + 20 = 175.
            Assert.Equal(175, table.Days[5].Sum);
            Assert.Null(table.Days[6][11]);
            // Day 5 falls in the first decade and day 15 in the second.
            Assert.Equal(155, table.Decades[1][11]);
            Assert.Equal(50, table.Decades[2][11]);
            Assert.Null(table.Decades[3][11]);
            // The month adds the decade means: 155 + 50 = 205.
            Assert.Equal(205, table.Month[11]);
        }

        [Fact]
        public void LocalTimeShiftsReadingsByTheLocalOffset()
        {
            var table = new YmlParser(Folder(), "Radiation", "local").ParseData(new DateTime(2024, 3, 1));
            // Offset 3 h: 10 h becomes 13 h, column 14. 22 h becomes 1 h on the 6th, column 2.
            Assert.Equal(155, table.Days[5][14]);
            Assert.Null(table.Days[5][23]);
            Assert.Equal(20, table.Days[6][2]);
        }

        [Fact]
        public void ComponentTablesSkipEmptyAndShortLines()
        {
            string folder = Folder();
            // Appends an empty line, a one-character line and a line cut off after "- '".
            File.AppendAllLines(Path.Combine(folder, "2024-03-05.YML"), new[] { "", "x", "- '" });
            Assert.Equal(7, new YmlParserQ(folder).ParseData(new DateTime(2024, 3, 1)).Days[5][11]);
            Assert.Equal(8, new YmlParserD(folder).ParseData(new DateTime(2024, 3, 1)).Days[5][11]);
        }

        [Fact]
        public void UnknownFolderIsAnArgumentException()
        {
            // Thrown by the constructor itself, before ParseData runs.
            Assert.Throws<ArgumentException>(() => new YmlParserQ(Path.Combine(Path.GetTempPath(), "no-such-folder-d6271")));
        }
    }
}
