/*
 * Reads the UTC clock through DateTime.UtcNow. DateTime, GetDate, GetDateAndTime and GetTime
 * refresh the stored time first. GetTimeForWritingToArchive and GetDateForFileName format the last
 * stored value, which DateTimeContainer refreshes before building its archive stamp.
 */
using System;

namespace CYVENIA.Meteo.Service.DateAndTime
{
    public class UtcTime : IDateTime
    {
        private DateTime _dateTime = DateTime.UtcNow;
        public DateTime DateTime
        {
            get
            {
                Update();
                return _dateTime;
            }
        }

        public TypeOfTime TimeType { get => TypeOfTime.Utc; }

        public UtcTime() { }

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
            return $"Всемирное координированное время: {_dateTime.ToString("HH:mm:ss")}";
        }

        public void Update() { _dateTime = DateTime.UtcNow; }

        /// <summary>
        /// Time only, with no date, in 24-hour form.
        /// </summary>
        public string GetTimeForWritingToArchive() => _dateTime.ToString("HH:mm:ss");

        public string GetParametersForCommandLine()
        {
            return " \"-t utc\"";
        }


        public string GetDateForFileName() => _dateTime.ToString("yyyy-MM-dd");
    }
}
