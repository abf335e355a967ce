/*
 * Writes one ArchiveFile into a CSV file inside the given folder, named by the file's Filename.
 * The header line comes first, then each row from GetLines, appended in windows-1251.
 */
using System.IO;
using System.Text;

namespace Archive.Sone
{
    public class ArchiveFileRecorder
    {
        private readonly IArchiveFile _archiveFile;
        private readonly string _folderPath;
        private string _filePath;

        public ArchiveFileRecorder(IArchiveFile archiveFile, string folderPath)
        {
            _archiveFile = archiveFile;
            _folderPath = folderPath;
            _filePath = Path.Combine(_folderPath, _archiveFile.Filename);
        }

        public void RecordFile()
        {
            var encoding = Encoding.GetEncoding("windows-1251");
            // The append flag means a second RecordFile call on the same path adds another header
            // and all rows again after the first set.
            using (StreamWriter writer = new StreamWriter(_filePath, true, encoding))
            {
                writer.WriteLine(_archiveFile.GetHeader());
                var lines = _archiveFile.GetLines();
                foreach (var line in lines)
                {
                    writer.WriteLine(line);
                }
            }
        }
    }
}
