/*
 * Turns a cumulative precipitation counter into rain events. Each Readin compares the new
 * millimetre total with the previous reading to detect the start and end of rain, accumulates the
 * rainfall of the current rain, and computes an intensity over roughly the last minute. A rain
 * ends when no increase arrives for about 300 seconds, when the counter reads zero, or when
 * SetTimeOutPrecipitation runs after readings stop; the next increase then starts a new rain with
 * a fresh total. After updating these fields, Readin passes the reading to the base class, which
 * makes it the current reading for the next comparison.
 */
using System;
using System.Collections.Generic;
using CYVENIA.Meteo.Service;

namespace CYVENIA.Meteo.Service
{
    /// <summary>
    /// Дождемер
    /// </summary>
    public class Pluviograph : Instrument<Precipitation>
    {
        public Pluviograph()
        { }

        public Pluviograph(Pluviograph pluviometer)
            : base(pluviometer)
        { }

        public DateTime? StartRain
        {
            get
            {
                return start_rain;
            }
        }

        public DateTime? EndRain
        {
            get
            {
                return end_rain;
            }
        }

        /// <summary>
        /// Time of the last reading that raised the counter; the end-of-rain checks measure their
        /// gaps from it.
        /// </summary>
        public DateTime? PreEndRain
        {
            get
            {
                return last_positive_intensity;
            }
        }

        /// <summary>
        /// Null until a rain has started; for an ongoing rain it runs to the current reading's
        /// time, otherwise it is the closed start-to-end span.
        /// </summary>
        public TimeSpan? Duration
        {
            get
            {
                if (start_rain != null)
                {
                    if (end_rain.HasValue)
                        return end_rain - start_rain;
                    else
                        return measuring.Time - start_rain;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Суммарное кол-во миллиметров дождя
        /// </summary>
        public Precipitation Rainfall
        {
            get
            {
                return rainfall;
            }
        }

        /// <summary>
        /// Интенсивность дождя[мм/мин]
        /// </summary>
        public Precipitation Intensity
        {
            get
            {
                return intensity;
            }
        }
 
        protected DateTime? start_rain = null;
        protected DateTime? end_rain = null;
        protected Precipitation intensity = null;
        protected Precipitation rainfall = null;
        protected DateTime? last_positive_intensity = null;
        /// <summary>
        /// Readings from about the last minute, so that intensity is computed over that window
        /// rather than between two consecutive readings.
        /// </summary>
        protected Queue<Precipitation> queue = new Queue<Precipitation>();

        public override void Readin(Precipitation value)
        {
            if (measuring != null)
            {
                // delta is the counter increase since the previous reading and seconds is the gap
                // between the two readings; the counter is treated as cumulative.
                var delta = value.Millimetres - measuring.Millimetres;
                var seconds = (value.Time - measuring.Time).TotalSeconds;
                var filtered = filtrQueue(value);
                // Intensity in millimetres per minute over the window: a gain of 0.3 mm across 90
                // seconds gives 0.3 * 60 / 90 = 0.2. A decrease counts as zero, and equal times
                // give null instead of dividing by zero.
                intensity = (value.Time - filtered.Time).TotalSeconds > 0 
                    ? new Precipitation(Math.Max(value.Millimetres - filtered.Millimetres, 0) * 60 / (value.Time - filtered.Time).TotalSeconds) 
                    : null;
                if (delta > 0)
                {
                    if (last_positive_intensity != null) // предыдущий пакет с ненулевыми дождем
                    {
                        // If the gap since the last increase, minus one normal reading interval,
                        // reaches 300 seconds, the previous rain has ended, and its end is placed
                        // one interval after the last increase. Example: with the last increase at
                        // 10:00, readings every 60 s and this increase at 10:06, 360 − 60 = 300,
                        // so the end is 10:01.
                        if (end_rain == null && (value.Time - last_positive_intensity.Value).TotalSeconds - seconds >= 300) // пришел конец дождя
                        {
                            end_rain = last_positive_intensity.Value.AddSeconds(seconds);
                            Console.WriteLine("Конец дождя -- {0} чуть дождались {1} секунд.",
                                              last_positive_intensity.Value.AddSeconds(seconds),
                                              value.Time - last_positive_intensity.Value.AddSeconds(seconds));
                        }

                        // The previous rain is closed, either just above or earlier, so this
                        // increase starts a new rain and resets rainfall.
                        if (end_rain != null) // пришел новый дождь
                        {
                            end_rain = null;
                            start_rain = value.Time;
                            rainfall = new Precipitation(); // то, что нового
                            Console.WriteLine("Начало очередного дождя -- {0}.", value.Time);
                        }
                        else
                        {
                            // Gaps of 100 seconds or more that did not end the rain are only
                            // logged.
                            if ((value.Time - last_positive_intensity.Value).TotalSeconds >= 100)
                                Console.WriteLine("Продолжение дождя, перерыв c {0} до {1} - {2} минут.", last_positive_intensity.Value.AddSeconds(seconds), value.Time, value.Time - last_positive_intensity.Value.AddSeconds(seconds));
                        }
                    }
                    else // первый дождь 
                    {
                        // No increase has been seen before, so this one starts the first rain.
                        end_rain = null;
                        start_rain = value.Time;
                        rainfall = new Precipitation();
                        Console.WriteLine("Начало первого дождя -- {0}.", value.Time);
                    }
                    last_positive_intensity = value.Time;
                    // Adds the increase to the running total for the current rain.
                    rainfall = new Precipitation(rainfall.Millimetres + Math.Max(0, delta)); // то, что нового
                }
                else
                {
                    // A zero counter ends an ongoing rain immediately and clears the rainfall
                    // total.
                    if (value.Millimetres == 0)
                    {
                        if (end_rain == null && last_positive_intensity != null)
                        {
                            Console.WriteLine("Похоже пришел конец дождю прямо с датчика -- в {0}.", value.Time);
                            end_rain = last_positive_intensity.Value.AddSeconds(seconds);
                            rainfall = new Precipitation();
                        }
                    }
                    else
                    {
                        if (last_positive_intensity == null)
                        {
                            Console.WriteLine("Что-то пришло в самом начале {0}.", value.Millimetres);
                        }
                        else
                        {
                            // Without an increase, the rain ends once more than 300 seconds have
                            // passed beyond one interval after the last increase; the rainfall
                            // total is cleared here as well.
                            if (end_rain == null && (value.Time - last_positive_intensity.Value.AddSeconds(seconds)).TotalSeconds > 300)
                            {
                                end_rain = last_positive_intensity.Value.AddSeconds(seconds);
                                Console.WriteLine("Конец дождя -- {0} ждали {1} секунд.",
                                                  last_positive_intensity.Value.AddSeconds(seconds),
                                                  value.Time - last_positive_intensity.Value.AddSeconds(seconds));
                                rainfall = new Precipitation();
                            }
                        }
                    }
                }
            } else
            {
                // First reading: there is nothing to compare with, so it only starts an empty
                // rainfall total and seeds the filter queue.
                rainfall = new Precipitation();
                filtrQueue(value);
            }
            base.Readin(value);
        }

        /// <summary>
        /// Replaces the current reading with one holding mm, without touching rain start, end or
        /// totals.
        /// </summary>
        protected void SetPrecipitation(double mm)
        {
            if (measuring == null)
                measuring = new Precipitation(mm);
            else
            {
                measuring = new Precipitation(mm);
            }
        }
 
        /// <summary>
        /// Called when readings stop: an ongoing rain is ended at its last increase, and clearing
        /// the last increase time makes the next increase start a new rain through the first-rain
        /// branch.
        /// </summary>
        protected void SetTimeOutPrecipitation()
        {
            if (measuring == null)
                measuring = new Precipitation();
            else
            {
                if (last_positive_intensity != null && end_rain == null)
                {
                    end_rain = last_positive_intensity;
                }
                last_positive_intensity = null;
            }
        }

        /// <summary>
        /// Adds the reading and drops entries more than 60 seconds older than it, but returns the
        /// head taken before dropping. With 10:00 and 10:01 queued, a new 10:02 returns 10:00 and
        /// leaves 10:01 and 10:02.
        /// </summary>
        private Precipitation filtrQueue(Precipitation meass)
        {
            queue.Enqueue(meass);
            var oldest = queue.Peek();
            while ((meass.Time - queue.Peek().Time).TotalSeconds > 60)
            {
                queue.Dequeue();
            }
            return oldest;
        }

        public override void GetInstrumentData(InstrimentInfo info)
        {
            info.AddValue("Rainfall", Measuring.Millimetres);
        }
    }
}
