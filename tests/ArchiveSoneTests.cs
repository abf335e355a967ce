using System;
using Archive.Sone;
using Xunit;

namespace Tests
{
    public class ArchiveSoneTests
    {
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

            Assert.Equal("дата время; A кВт/м2;B кВт/м2; A  мВ;B  мВ;", file.GetHeader());
            Assert.Equal(new[] { "01.03.2021 10:00; ; 1; ; 10;", "01.03.2021 10:01; 3; 2; 30; 20;" }, file.GetLines());
        }
    }
}
