/*
 * Loads one measurement file and turns each of its lines into a Line through a LineParser set up
 * for the wanted parameter. The file name, without its extension, supplies the date, and the time
 * type chooses the clock used for the timestamps. Rejected lines are skipped, so the list may be
 * shorter than the file or empty.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace CYVENIA.Chart
{
    public class FileReader
    {
        private string _path;
        
        private string _parameter;

        private string _typeOfTime;

        public FileReader(string path, string typeOfTime , string parameter)
        {
            _path = path;
            _parameter = parameter;
            _typeOfTime = typeOfTime;
        }

        public async Task<List<Line>> ReadAsync()
        {
            List<Line> measurings = new List<Line>();
            FileInfo fi = new FileInfo(_path);
            string filename = fi.Name;
            // Opening errors, such as a missing file, happen outside the per-line try and reach
            // the caller.
            using (FileStream fs = fi.OpenRead())
            {
                using (StreamReader rs = new StreamReader(fs))
                {
                    // An empty last piece left by a trailing newline is rejected by the parser as
                    // an empty line.
                    var text = (await rs.ReadToEndAsync()).Split('\n');
                    var parser = new LineParser(_parameter);

                    if (filename.Contains('.'))
                    {
                        // Only the text before the first dot is kept, and LineParser parses it as
                        // a yyyy-MM-dd date.
                        filename = filename.Split('.')[0];
                    }
                    foreach (var line in text)
                    {
                        try
                        {
                            if (parser.Parse(line, _typeOfTime,filename))
                            {
                                // Value and Time are copied out because the same parser instance
                                // overwrites them on the next line.
                                Line measuring = new Line
                                {
                                    Value = parser.Value,
                                    DateTime = parser.Time
                                };
                                measurings.Add(measuring);
                            }
                        }
                        catch (System.Exception)
                        {
                            System.Console.WriteLine(line);
                        }
                        
                    }
                }
            }
            return measurings;
        }
    }
}
