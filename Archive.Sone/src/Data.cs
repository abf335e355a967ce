/*
 * One reading of a channel, with radiation in кВт/м2 and its voltage in мВ; ToString prints date,
 * time and both values separated by semicolons.
 */
using System;

namespace Archive.Sone
{
    public class Data
    {
        public DateTime DateTime { get; set; }
        public double Radiation { get; set; } //кВт/м2
        public double RadiationInVolt { get; set; } //мВ
        override public string ToString()
        {
            // Radiation 0.123456 and voltage 12.5 give "2021.03.05 07:15; 0.1235; 12.5;".
            return DateTime.Year.ToString("D4") + "." +
                     DateTime.Month.ToString("D2") + "." +
                     DateTime.Day.ToString("D2") + " " +
                     DateTime.Hour.ToString("D2") + ":" +
                     DateTime.Minute.ToString("D2") + "; " +
                     string.Format("{0:0.####}", Radiation) + "; " +
                     string.Format("{0:0.###}", RadiationInVolt) + ";";
        }
    }
}
