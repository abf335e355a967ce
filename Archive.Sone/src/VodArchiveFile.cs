/*
 * Holds a month grid of hourly values for one channel, with one row per day and 24 string cells
 * per row. Add fills cells using 1-based days. GetLines renders each day as one line of
 * four-character cells, with blanks as four spaces. The header is the channel name, and IsEmpty
 * reports whether any cell is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Archive.Sone
{
	// ReSharper disable once InconsistentNaming
	public class VodArchiveFile : IArchiveFile
	{
		private readonly DateTime _date;
		private readonly string _channelName;
		private readonly int _numberOfDaysInMonth;
		private readonly int _numberOfHoursInDay = 24;
		private string[,] matrix;
		public string Filename { get { return _channelName + ".vod"; } }

		public bool IsEmpty
		{
			get
			{
				// The grid counts as empty only if every cell is null or an empty string.
				for (int day = 0; day < _numberOfDaysInMonth; day++)
				{
					for (int hour = 0; hour < _numberOfHoursInDay; hour++)
					{
						if (!String.IsNullOrEmpty(matrix[day, hour]))
							return false;
					}
				}
				return true;
			}
		}

		public VodArchiveFile(string channelName,int numberOfDaysInMonth)
		{
			_channelName = channelName;
			_numberOfDaysInMonth = numberOfDaysInMonth;
			matrix=new string[numberOfDaysInMonth, _numberOfHoursInDay];
		}
		public string GetHeader()
		{
			return _channelName;
		}

		public List<string> GetLines()
		{
			string spaceString = "    ";
			string[] listOfString=new string[_numberOfDaysInMonth];
			for (int day = 0; day < _numberOfDaysInMonth; day++)
			{
				for (int hour = 0; hour < _numberOfHoursInDay; hour++)
				{
					// Values longer than four characters are not cut, which widens that day's
					// line.
					listOfString[day] += matrix[day, hour] == null ? spaceString.PadLeft(4) : matrix[day, hour].PadLeft(4);
				}
			}
			return listOfString.ToList();
		}

		public void Add(string value, int dayOfMonth, int hour)
		{
			// dayOfMonth is 1-based, so day 1 goes into row 0; hour is used as given, from 0 to
			// 23.
			matrix[dayOfMonth-1, hour] = value;
		}
	}
}
