/*
 * Derives true solar time from UTC as a fixed longitude shift plus a seasonal correction that
 * depends on the day of the year. The constructor fixes the longitude part once. Each Update
 * recomputes the seasonal part, the total shift and the resulting time. Most getters call Update
 * first, but GetTimeForWritingToArchive and GetDateForFileName use the last computed values, which
 * are 0 and the default DateTime until the first Update.
 */
using System;

namespace CYVENIA.Meteo.Service.DateAndTime
{
    public class SolarTime : IDateTime
    {
        private DateTime _dateTime;
        private int _timeShift;

        private int _degrees;
        private int _minutes;
        private int _direction = 0;
        private int _permanentShift = 0;
        public GeographicalLongitude Hemisphere { get; private set; }

        public DateTime DateTime
        {
            get
            {
                Update();
                return _dateTime;
            }
        }

        public TypeOfTime TimeType { get => TypeOfTime.Solar; }

        public SolarTime(int degrees, int minutes, GeographicalLongitude geographicalLongitude)
        {
            _degrees = degrees;
            _minutes = minutes;
            // Any other longitude value leaves _direction at 0, so the permanent shift is 0.
            switch (geographicalLongitude)
            {
                case GeographicalLongitude.East:
                    _direction = 1;
                    break;
                case GeographicalLongitude.West:
                    _direction = -1;
                    break;
            }
            _permanentShift = GetPermanentShift();
            Hemisphere = geographicalLongitude;
        }

        private int GetPermanentShift()
        {
            int secondsInOneMinute = 60;
            int secondsInOneHour = 3600;
            int degreesInOneHour = 15;
            // Converts longitude to seconds of time: 240 s per degree and 4 s per arcminute, both
            // exact in integer arithmetic; 37°37' east gives 8880 + 148 = 9028 s, and west negates
            // it.
            return _direction * ((secondsInOneHour * _degrees / degreesInOneHour) + (_minutes * secondsInOneHour / (degreesInOneHour * secondsInOneMinute)));
        }

        public string GetDate()
        {
            Update();
            return _dateTime.ToString("yyyy-MM-dd");
        }

        public string GetDateAndTime()
        {
            Update();
            // The date parts here are separated by colons, unlike GetDate.
            return _dateTime.ToString("yyyy:MM:dd HH:mm:ss");
        }

        public string GetTime()
        {
            Update();
            return $"Истинное солнечное время: {_dateTime.ToString("HH:mm:ss")}";
        }

        public void Update()
        {
            int daysInYear = DateTime.IsLeapYear(DateTime.UtcNow.Year) ? 366 : 365;
            // Turns the UTC day of the year into an angle in radians around a full year of 365 or
            // 366 days.
            var lambda = (360.0 / daysInYear) * DateTime.UtcNow.DayOfYear * Math.PI / 180.0;
            // The series is scaled by 60 and cast to int, which truncates toward zero into whole
            // seconds.
            var rawTimeShift = (int)(60.0 * (0.0172 + 0.4281 * Math.Cos(lambda) - 7.3515 * Math.Sin(lambda) - 3.3495 * Math.Cos(2.0 * lambda) - 9.3619 * Math.Sin(2.0 * lambda)));
            _timeShift = _permanentShift + rawTimeShift;
            _dateTime = DateTime.UtcNow + TimeSpan.FromSeconds(_timeShift);
        }

        public string GetTimeForWritingToArchive() => $"{_timeShift}";

        public string GetParametersForCommandLine()
        {
            return " \"-t solar\"";
        }

        public string GetDateForFileName() => _dateTime.ToString("yyyy-MM-dd");

    }
}
