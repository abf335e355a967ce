/*
 * Holds one timestamped radiation reading whose radiation value may be absent.
 */
using System;

namespace CYVENIA.Meteo.Service
{
	public class Points
	{
		public DateTime Time { get; set; }
		public double? Radiation { get; set;}
	}
}
