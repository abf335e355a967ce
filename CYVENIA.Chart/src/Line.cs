/*
 * One measurement: a parsed numeric value and its timestamp.
 */
using System;

namespace CYVENIA.Chart
{
    public class Line
    {
        public double Value { get; set; }

        public DateTime DateTime { get; set; }
    }
}
