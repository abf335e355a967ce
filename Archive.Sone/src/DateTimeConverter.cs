/*
 * Turns a start and an end year and month, given as strings, into the first day of each month in
 * that range. Build it, check IsDateTimeValid, then call GetDateTimes once.
 */
namespace Archive.Sone
{
    public class DateTimeConverter
    {
        string _startYear;
        string _startMonth;
        string _endYear;
        string _endMonth;
        System.DateTime _startDate;
        System.DateTime _endDate;

        public DateTimeConverter(string startYear, string startMonth, string endYear, string endMonth)
        {
            _startYear = startYear;
            _startMonth = startMonth;
            _endYear = endYear;
            _endMonth = endMonth;

            // Non-numeric input or a month outside 1 to 12 throws here, before IsDateTimeValid can
            // be called.
            _startDate = new System.DateTime(System.Convert.ToInt32(_startYear), System.Convert.ToInt32(_startMonth), 1);
            _endDate = new System.DateTime(System.Convert.ToInt32(_endYear), System.Convert.ToInt32(_endMonth), 1);

            // The end becomes the last second of the end month; end 2021/03 gives 31 March 2021
            // 23:59:59, so a one-month range is valid.
            _endDate = _endDate.AddMonths(1);
            _endDate = _endDate.AddSeconds(-1);
        }

        public bool IsDateTimeValid()
        {
            try
            {
                if (_startDate < _endDate)
                {
                    return true;
                }

                return false;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        public System.Collections.Generic.List<System.DateTime> GetDateTimes()
        {
            var dateTimes = new System.Collections.Generic.List<System.DateTime>();

            while (_startDate <= _endDate)
            {
                dateTimes.Add(_startDate);
                // Advances the field itself, so a second call returns an empty list; 2020/11 to
                // 2021/01 gives 1 Nov, 1 Dec and 1 Jan.
                _startDate = _startDate.AddMonths(1);
            }

            return dateTimes;
        }
    }
}
