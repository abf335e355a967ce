/*
 * Declares a time source: one DateTime value, its kind, and several string renderings for display,
 * file names, archives and command lines.
 */
using System;

namespace CYVENIA.Meteo.Service.DateAndTime
{
    public interface IDateTime
    {
        DateTime DateTime { get;}
        TypeOfTime TimeType { get; }

        string GetTime();
        string GetDate();
        string GetDateForFileName();
        string GetDateAndTime();
        string GetTimeForWritingToArchive();
        string GetParametersForCommandLine();
    }

    /// <summary>
    /// Which clock a DateTime value is given in.
    /// </summary>
    public enum TypeOfTime
    {
        Local,
        Utc,
        Solar
    }
}
