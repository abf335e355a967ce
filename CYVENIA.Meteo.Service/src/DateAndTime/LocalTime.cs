/*
 * Reads the machine's local clock through DateTime.Now. DateTime, GetDate, GetDateAndTime and
 * GetTime refresh the stored time before formatting. GetTimeForWritingToArchive and
 * GetDateForFileName format whatever value was stored last, so callers refresh through Update
 * first.
 */
using System;

namespace CYVENIA.Meteo.Service.DateAndTime
{
    public class LocalTime : IDateTime
    {
        private DateTime _dateTime = DateTime.Now;
        public DateTime DateTime
        {
            get
            {
                Update();
                return _dateTime;
            }
        }

        public TypeOfTime TimeType { get => TypeOfTime.Local; }

        public LocalTime() { }

        public string GetDate()
        {
            Update();
            return _dateTime.ToString("yyyy-MM-dd");
        }

        public string GetDateAndTime()
        {
            Update();
            return _dateTime.ToString("yyyy-MM-dd HH:mm:ss");
        }

        public string GetTime()
        {
            Update();
            return $"Местное время: {_dateTime.ToString("HH:mm:ss")}";
        }

        public void Update() { _dateTime = DateTime.Now; }

        /// <summary>
        /// Gives only the whole-hour part of the UTC offset for the stored time, so an offset of
        /// +5:30 is written as 5.
        /// </summary>
        public string GetTimeForWritingToArchive() => TimeZone.CurrentTimeZone.GetUtcOffset(_dateTime).Hours.ToString();

        public string GetParametersForCommandLine()
        {
            return " \"-t local\"";
        }


        public string GetDateForFileName() => _dateTime.ToString("yyyy-MM-dd");
    }
}
