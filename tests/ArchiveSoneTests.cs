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
    }
}
