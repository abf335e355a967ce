using System;

namespace CYVENIA.Chart
{
    /// <summary>
    /// An interface of a parser object
    /// </summary>
    public interface IParser
    {
        /// <summary>
        /// These are meaningful only after Parse has run; before then they keep their default
        /// value.
        /// </summary>
        DateTime StartTime { get; }
        DateTime EndTime { get; }
        /// <summary>
        /// Main method of a parser, it reads files and stores collected information into Channel objects
        /// </summary>
        /// <param name="start">first date of the interval</param>
        /// <param name="end">last date of the interval</param>
        void Parse(DateTime start, DateTime end);

        /// <summary>
        /// The method extracts one of the channels collected by the parser
        /// </summary>
        /// <param name="number">a number of the channel</param>
        /// <returns></returns>
        Channel GetChannel(int number);

        /// <summary>
        /// Resets(cleans it for a new use or opening a new file) the object
        /// </summary>
        void Clear();
    }
}
