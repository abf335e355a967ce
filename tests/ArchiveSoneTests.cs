/*
 * Checks three parts of Archive.Sone: how Folder turns the last segment of a record folder path
 * into a port, subchannel and device name, how ArchiveFile lays out channels and timestamps as
 * columns, and how TelnerenMeteoArchiveReader and SoneArchiveCreator deal with broken lines and an
 * empty month. The last test writes a day file into a new temporary folder and deletes that folder
 * however the test ends.
 */
using System;
using System.IO;
using Archive.Sone;
using Xunit;

namespace Tests
{
    public class ArchiveSoneTests
    {
        /// <summary>
        /// The segment splits at " - " into the port, with an optional ", Подканал n" part, and the
        /// device; with "/" separators only the last segment is read.
        /// </summary>
        [Theory]
        [InlineData("/home/u/bin/DATA/Порт ttyUSB0 - SF-06 №1", "Порт: ttyUSB0, Прибор: SF-06 №1")]
        [InlineData("/home/u/bin/DATA/Порт ttyUSB0, Подканал 3 - SF-08", "Порт: ttyUSB0, Подканал: 3, Прибор: SF-08")]
        public void FolderNameIsReadFromTheLastSegmentOfALinuxPath(string path, string name)
        {
            Assert.Equal(name, new Folder(path).Name);
        }

        // Channels added out of name order, one of them missing at the first timestamp.
        [Fact]
        public void ArchiveFileValuesStayUnderTheirChannelsAndAMissingReadingIsEmpty()
        {
            var file = new ArchiveFile(new DateTime(2021, 3, 1));
            file.Add("B", new ChannelData(new DateTime(2021, 3, 1, 10, 0, 0), 1, 10));
            file.Add("B", new ChannelData(new DateTime(2021, 3, 1, 10, 1, 0), 2, 20));
            file.Add("A", new ChannelData(new DateTime(2021, 3, 1, 10, 1, 0), 3, 30));

            // Columns are sorted by channel name, so A comes before B although B was added first,
            // and every radiation column precedes every millivolt column.
            Assert.Equal("дата время; A кВт/м2;B кВт/м2; A  мВ;B  мВ;", file.GetHeader());
            // At 10:00 only B has a reading, so A's cells are left blank ("; ;") rather than
            // dropped, which keeps each later value in its own column.
            Assert.Equal(new[] { "01.03.2021 10:00; ; 1; ; 10;", "01.03.2021 10:01; 3; 2; 30; 20;" }, file.GetLines());
        }

        // A month read goes on past a cut line and a line without its braced fields; an empty month
        // makes an archive with only the channel's name in its VOD file.
        [Fact]
        public void ReaderSkipsBrokenLinesAndAnEmptyMonthMakesAnArchive()
        {
            string root = Path.Combine(Path.GetTempPath(), "sone" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            try
            {
                // The first line is cut inside its time and the second has its stamp but no braced
                // fields, so only the 10:02 line is complete, which the Single assertion below
                // checks.
                File.WriteAllLines(Path.Combine(root, "2021-03-01.YML"), new[] { "- '10:0", "- '10:01:00'(3;9000)", "- '10:02:00'(3;9000): {Radiation: 0.5, Millivolt: 1.5}" });
                var folder = new Folder(root);
                // With "utc" the time written in the file is kept as it is, so the reading comes
                // back at 10:02:00 despite the 9000 in its stamp.
                DataInMonth data = new TelnerenMeteoArchiveReader(folder, "A", "utc").GetData(new DateTime(2021, 3, 1));
                Assert.Equal(new DateTime(2021, 3, 1, 10, 2, 0), Assert.Single(data.Data).DateTime);

                var creator = new SoneArchiveCreator("X", folder);
                Assert.True(creator.Create(new DataInMonth(folder, new DateTime(2021, 4, 1), "A")));
                Assert.Equal("A", File.ReadAllText(Path.Combine(creator.ArchiveFolderName, "VODpel", "A.vod")));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }
    }
}
