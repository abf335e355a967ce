/*
 * Runs the chart program's readers on record folders that Folder writes: the command-line parser,
 * FileReader's time conversion for one named parameter, YmlParser's three radiation components
 * across two days and ZoneParser's numbered channels. Each record line carries a time, a
 * "(3;offset)" pair and braced fields, and the tests check which lines are kept and what time each
 * value gets.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using CYVENIA.Chart;
using Xunit;

namespace Tests
{
    public class ChartTests
    {
        // A record folder as the device views write it: <folder>/<yyyy-MM-dd>.YML.
        private static string Folder(params string[] dayAndLines)
        {
            string folder = Path.Combine(Path.GetTempPath(), "chart-" + Guid.NewGuid());
            Directory.CreateDirectory(folder);
            // dayAndLines alternates a day name and that day's whole file text, so its length must
            // be even; an odd length throws at dayAndLines[i + 1].
            for (int i = 0; i < dayAndLines.Length; i += 2)
                File.WriteAllText(Path.Combine(folder, dayAndLines[i] + ".YML"), dayAndLines[i + 1]);
            return folder;
        }

        [Fact]
        public void CommandLineOfRunChartViewerGivesFolderParameterAndTime()
        {
            // RunChartViewer: "\"-f " + recorder.Path + "\" " + parameter + " \"-t local\"".
            var parser = new CommandArgumentParser(new[] { "-f DATA/Порт: /dev/ttyUSB0", "-p Radiation", "-t local" });

            Assert.True(parser.Parse());
            // A relative folder is resolved against the working directory, and the ": " and "/"
            // inside it stay part of the name.
            Assert.Equal(Path.Combine(Directory.GetCurrentDirectory(), "DATA/Порт: /dev/ttyUSB0"), parser.Folder);
            Assert.Equal("Radiation", parser.Parameter);
            Assert.Equal("local", parser.TypeOfTime);
            // With no argument array at all, Parse reports failure.
            Assert.False(new CommandArgumentParser(null).Parse());
        }

        /// <summary>
        /// From 23:30 with "(3;-1800)": utc keeps 23:30, local adds the 3 hours and gives 02:30 on
        /// the next day, and solar adds the -1800 s and gives 23:00.
        /// </summary>
        [Theory]
        [InlineData("utc", "2024-06-01 23:30:00")]
        [InlineData("local", "2024-06-02 02:30:00")]
        [InlineData("solar", "2024-06-01 23:00:00")]
        public async Task FileReaderReadsTheNamedParameterInTheChosenTime(string typeOfTime, string expected)
        {
            string folder = Folder("2024-06-01",
                "- '23:30:00'(3;-1800): {Radiation: 0.5, Millivolt: 4.25}\n- '23:31:00'(3;-1800): {Radiation: 0.6}\n");

            var lines = await new FileReader(Path.Combine(folder, "2024-06-01.YML"), typeOfTime, "Millivolt").ReadAsync();

            // Only the 23:30 line names Millivolt; the 23:31 line has Radiation alone and gives
            // nothing for this parameter.
            Assert.Single(lines);
            Assert.Equal(4.25, lines[0].Value);
            Assert.Equal(DateTime.Parse(expected), lines[0].DateTime);
        }

        [Fact]
        public void YmlParserReadsQDRDayByDayAndDropsIncompleteLines()
        {
            string folder = Folder(
                "2024-06-01", "- '12:00:00'(3;0): {RadiationQ: 0.8, RadiationD: 0.2, RadiationR: 0.1234}\n- '12:01:00'(3;0): {RadiationQ: 0.8}\n",
                "2024-06-02", "- '00:00:30'(3;0): {RadiationQ: 0.1, RadiationD: 0.05, RadiationR: 0.02}\n");
            DateTime[] time;
            double[] q, d, r;

            // Both day files fall between the two dates passed, so values from 1 and 2 June come
            // back in one set of arrays.
            new YmlParser(folder).ReadData(new DateTime(2024, 6, 2), new DateTime(2024, 6, 1), out time, out q, out d, out r);

            Assert.Equal(new[] { new DateTime(2024, 6, 1, 12, 0, 0), new DateTime(2024, 6, 2, 0, 0, 30) }, time);
            Assert.Equal(new[] { 0.8, 0.1 }, q);
            Assert.Equal(new[] { 0.2, 0.05 }, d);
            // RadiationR 0.1234 comes back as 0.123, kept to three decimals, and the 12:01 line,
            // which lacks D and R, is missing from all four arrays.
            Assert.Equal(new[] { 0.123, 0.02 }, r);
        }

        [Fact]
        public void ZoneParserCollectsNumberedChannelsInLocalTimeAndSkipsEmptyItemsAndLinesWithoutTime()
        {
            // The trailing comma leaves an empty item, "2: bad mV" has no number and "{1: 9 mV}"
            // has no time; none of these gives a value.
            string folder = Folder("2024-06-01", "- '12:00:00'(3;-1800): {1: 0.5 mV,2: 1.5 mV,}\n- '12:01:00'(3;-1800): {1: 0.6 mV,2: bad mV}\n{1: 9 mV}\n");
            var parser = new ZoneParser(folder, "local");

            parser.Parse(new DateTime(2024, 6, 1), new DateTime(2024, 6, 1));

            // Local time adds the stamp's 3 hours: 12:00 in the file is 15:00 here, and the -1800
            // s does not enter it.
            var at15 = new DateTime(2024, 6, 1, 15, 0, 0);
            Assert.Equal(new[] { at15, at15.AddMinutes(1) }, parser.GetChannel(1).GetTimes());
            Assert.Equal(0.6, parser.GetChannel(1).GetValue(at15.AddMinutes(1)));
            // Channel 2 keeps only 15:00 because its 12:01 value did not parse; channel 3 never
            // appears, so GetChannel gives null.
            Assert.Equal(new[] { at15 }, parser.GetChannel(2).GetTimes());
            Assert.Null(parser.GetChannel(3));
        }
    }
}
