/*
 * Builds one text record of named values: callers add values one by one and then read Line, which
 * prefixes the accumulated text with a time. InstrimentInfo joins items as comma-separated name:
 * value pairs inside braces, and takes its time from an IDateTime when one was given or otherwise
 * from a DateTime formatted as HH:mm:ss. InstrimentInfoM and InstrimentInfoH concatenate name and
 * value with no separator and stamp the line to the minute or to the hour, moving a midnight-hour
 * stamp to the end of the previous day.
 */
using System;
using CYVENIA.Meteo.Service.DateAndTime;

namespace CYVENIA.Meteo.Service
{
    public sealed class InstrimentInfo
    {
        private IDateTime _dateTime;
        private string yaml = "";
        /// <summary>
        /// Defaults to the creation time; only the DateTime constructor replaces it, and Line uses
        /// it only when no IDateTime was given.
        /// </summary>
        private DateTime dt = DateTime.Now;

        public InstrimentInfo()
        {}

        public InstrimentInfo(DateTime truTime)
        {
            dt = truTime;
        }

        public InstrimentInfo(IDateTime dateTime)
        {
            _dateTime = dateTime;
        }

        void Append(string item)
        {
            // Puts the separator only between items, so adding a then b gives "a, b" with no
            // leading comma.
            yaml += (yaml.Length > 0 ? ", " : "") + item;
        }
        public void AddValue(string name, double value)
        {
            // The number is formatted with the current culture, and any comma is replaced by a
            // point, so a comma-decimal culture still writes 1.5 rather than 1,5.
            Append(String.Format("{0}: {1}", name, value.ToString().Replace(',', '.')));
        }

        public void AddValue(string name, double firstValue, double secondValue)
        {
            // The second value is fixed to three decimals: 2 and 0.5 give "name: 2 0.500".
            Append(String.Format("{0}: {1} {2}", name, firstValue.ToString().Replace(',', '.'), secondValue.ToString("F3").Replace(',', '.')));
        }

        public void AddValue(string name, int value)
        {
            Append(String.Format("{0}: {1}", name, value));
        }

        public void AddValue(string name, int? value)
        {
            Append(String.Format("{0}: {1}", name, value));
        }

        public void AddValue(string name, object value)
        {
            // Object values are quoted, for example State: 'Correct'; value must not be null
            // because ToString is called on it.
            Append(String.Format("{0}: '{1}'", name, value.ToString()));
        }

        public String Yaml
        {
            get
            {
                return yaml;
            }
        }
        
        public String Line
        {
            get
            {
	            if (_dateTime != null)
	            {
		            // Doubled braces emit literal braces, so the record reads "- <time> {a: 1, b:
		            // 2}".
		            return string.Format("- {0} {{{1}}}",
			            _dateTime.GetTimeForWritingToArchive(),
			            yaml);
	            }
	            else
		            return String.Format("- '{0}': {{{1}}}", dt.ToString("HH:mm:ss"), yaml);
            }
        }
    }
	public sealed class InstrimentInfoM
	{
		private string yaml = "";
		private DateTime dt = DateTime.Now;

		public InstrimentInfoM()
		{}

		public InstrimentInfoM(DateTime truTime)
		{
			dt = truTime;
		}

		void Append(string item)
		{
			yaml += yaml.Length > 0 ? item : item;
		}

		public void AddValue(string name, double value)
		{
			Append(String.Format("{0}{1}", name, value));
		}

		public void AddValue(string name, int value)
		{
			Append(String.Format("{0}{1}", name, value));
		}

		public void AddValue(string name, int? value)
		{
			Append(String.Format("{0}{1}", name, value));
		}

		public void AddValue(string name, object value)
		{
			Append(String.Format("{0}: '{1}'", name, value.ToString()));
		}

		public String Yaml
		{
			get
			{
				return yaml;
			}
		}

		public String Line
		{
			get
			{
				// A stamp of exactly 00:00 is written as 23:59:59 of the previous day, so the
				// record belongs to the day it closes.
				if (dt.Hour == 0 && dt.Minute== 0)
				{
					return String.Format("{0}{1}", dt.AddDays(-1).ToString("yyyy/MM/dd 23:59:59"), yaml);
				}
				else
				return String.Format("{0}{1}", dt.ToString("yyyy/MM/dd HH:mm:00"), yaml);
			}
		}
	}
	public sealed class InstrimentInfoH
	{
		private string yaml = "";
		private DateTime dt = DateTime.Now;

		public InstrimentInfoH()
		{}

		public InstrimentInfoH(DateTime truTime)
		{
			dt = truTime;
		}

		void Append(string item)
		{
			yaml += yaml.Length > 0 ? item : item;
		}

		public void AddValue(string name, double value)
		{
			Append(String.Format("{0}{1}", name, value));
		}

		public void AddValue(string name, int value)
		{
			Append(String.Format("{0}{1}", name, value));
		}

		public void AddValue(string name, int? value)
		{
			Append(String.Format("{0}{1}", name, value));
		}

		public void AddValue(string name, object value)
		{
			Append(String.Format("{0}: '{1}'", name, value.ToString()));
		}

		public String Yaml
		{
			get
			{
				return yaml;
			}
		}

		public String Line
		{
			get
			{
				// Any time in the 00 hour, not only midnight, is moved to 23:59 of the previous
				// day; other times are cut to the hour, so 14:37 becomes 14:00.
				if (dt.Hour == 0)
				{
					return String.Format("{0}{1}", dt.AddDays(-1).ToString("yyyy/MM/dd 23:59"), yaml);
				}
				else
				return String.Format("{0}{1}", dt.ToString("yyyy/MM/dd HH:00"), yaml);
			}
		}
	}
}
