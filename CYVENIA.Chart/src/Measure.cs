/*
 * Pairs a timestamp with an optional value, set by the constructor and read-only outside the
 * class.
 */
using System;

namespace CYVENIA.Chart
{
    public class Measure
    {
        public DateTime Time { get; private set; }

        public double? Value { get; private set; }

        public Measure(DateTime time, double? value)
        {
            Time = time;
            Value = value;
        }
    }
}
