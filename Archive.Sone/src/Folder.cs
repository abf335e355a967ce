/*
 * Keeps a path and derives a display Name from its last segment; Name stays empty when the segment
 * does not have the expected shape.
 */
using System;

namespace Archive.Sone
{
    public class Folder
    {
        public string Name { get; private set; } = string.Empty;
        public string Path { get; private set; } = string.Empty;

        public Folder(string path)
        {
            Path = path;
            SetName(path);
        }

        private void SetName(string path)
        {
            try
            {
                // Path here is the property, already set to the same value; with no slash in it,
                // index is -1 and Substring throws, leaving Name empty.
                var index = Path.LastIndexOfAny(new[] { '\\', '/' });
                // A last segment "A 3, B 2 - X" gives X from the part after the dash and 3 and 2
                // from the words after the spaces, so Name becomes "Порт: 3, Подканал: 2, Прибор:
                // X".
                path = path.Substring(index, path.Length - index).Trim('\\', '/');

                index = path.IndexOf('-');
                var instrument = path.Substring(index + 2, path.Length - index - 2).Trim();
                var subInstrumentData = path.Substring(0, index).Trim().Split(',');

                subInstrumentData[0] = subInstrumentData[0].Trim().Split(' ')[1];

                if (subInstrumentData.Length > 1)
                {
                    subInstrumentData[1] = subInstrumentData[1].Trim().Split(' ')[1];
                    Name = string.Format("Порт: {0}, Подканал: {1}, Прибор: {2}", subInstrumentData[0], subInstrumentData[1], instrument);
                }
                else
                {
                    Name = string.Format("Порт: {0}, Прибор: {1}", subInstrumentData[0], instrument);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
