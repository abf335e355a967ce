/*
 * Keeps a numbered channel's timestamped readings in insertion order and looks up one reading by
 * its exact timestamp.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CYVENIA.Chart
{
    public class Channel
    {
        private List<Measure> _measures;

        public int Number { get; private set; }

        public Channel(int number)
        {
            Number = number;
            _measures = new List<Measure>();
        }

        public void Add(DateTime time, double? value)
        {
            _measures.Add(new Measure(time, value));
        }

        public IEnumerable<DateTime> GetTimes()
        {
            return _measures.Select(m => m.Time);
        }

        public double? GetValue(DateTime time)
        {
            try
            {
                // Single throws if no measure or more than one measure has this exact time, so a
                // missing or duplicated timestamp returns null, the same as a stored null value.
                return _measures.Where(m => m.Time == time)
                                .Select(x => x.Value)
                                .Single();
            }
            catch (Exception) 
            {
                return null;
            }
        }
    }
}
