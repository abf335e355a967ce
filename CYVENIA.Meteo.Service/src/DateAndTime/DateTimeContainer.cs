/*
 * Holds a UTC, a local and a solar clock, and forwards IDateTime calls to whichever one the
 * constructor picked as the main time. DateTime and GetTimeForWritingToArchive refresh all three
 * clocks first. The other string getters rely on the chosen clock refreshing itself. Hemisphere
 * always comes from the solar clock, and file-name dates always come from the UTC clock.
 */
using System;

namespace CYVENIA.Meteo.Service.DateAndTime
{
    public class DateTimeContainer : IDateTime
    {
        private IDateTime _mainTime;
        private UtcTime _utcTime;
        private LocalTime _localTime;
        private SolarTime _solarTime;
        public GeographicalLongitude Hemisphere { get => _solarTime.Hemisphere; }
        public DateTime DateTime
        {
            get
            {
                Update();
                return _mainTime.DateTime;
            }
        }
        private void Update()
        {
            _utcTime.Update();
            _localTime.Update();
            _solarTime.Update();
        }
        public TypeOfTime TimeType { get => _mainTime.TimeType; }

        public DateTimeContainer(UtcTime utcTime, LocalTime localTime, SolarTime solarTime, TypeOfTime mainTypeOfTime)
        {
            _utcTime = utcTime;
            _localTime = localTime;
            _solarTime = solarTime;
            // A value outside these three cases leaves _mainTime null, so every forwarded member
            // then throws NullReferenceException.
            switch (mainTypeOfTime)
            {
                case TypeOfTime.Utc:
                    _mainTime = _utcTime;
                    break;
                case TypeOfTime.Local:
                    _mainTime = _localTime;
                    break;
                case TypeOfTime.Solar:
                    _mainTime = _solarTime;
                    break;
            }
        }

        public string GetDate() => _mainTime.GetDate();
        /// <summary>
        /// Uses the UTC date whatever the main time is, so near midnight it can differ from
        /// GetDate.
        /// </summary>
        public string GetDateForFileName() => _utcTime.GetDate();
        public string GetDateAndTime() => _mainTime.GetDateAndTime();
        public string GetParametersForCommandLine() => _mainTime.GetParametersForCommandLine();
        public string GetTime() => _mainTime.GetTime();
        public string GetTimeForWritingToArchive()
        {
            Update();
            // Joins the three archive parts as 'UTC time'(local offset hours;solar shift
            // seconds):, for example '09:15:00'(3;9028):.
            return $"'{_utcTime.GetTimeForWritingToArchive()}'" +
                $"({_localTime.GetTimeForWritingToArchive()};" +
                $"{_solarTime.GetTimeForWritingToArchive()}):";
        }
    }
}
