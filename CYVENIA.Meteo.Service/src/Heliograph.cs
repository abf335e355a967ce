/*
 * Tracks sunshine from successive Sunshining readings. Each Readin compares the new shine flag
 * with the previous reading to record when sunshine started and ended and to accumulate the
 * sunshine time of the current day. It updates these fields before replacing the held reading,
 * then passes the reading to the base Readin, which stores it and raises the packet event.
 * SetTimeOutShining closes an open interval when readings stop, and Duration and DayDuration
 * derive current figures from these fields and the latest reading's time.
 */
using System;

namespace CYVENIA.Meteo.Service
{
    public class Heliograph : Instrument<Sunshining>
    {
        public Heliograph()
        { }

        public Heliograph(Heliograph heliograph)
            : base(heliograph)
        { }

        public Sunshining Shining
        {
            get { return measuring; }
            set { measuring = value; }
        }

        protected bool Shines
        {
            set { measuring.Shines = value; }
        }

        protected DateTime? start_shining = null;
        
        public DateTime? StartShining
        {
            get
            {
                return start_shining;
            }
        }

        protected DateTime? end_shining = null;

        public DateTime? EndShining
        {
            get
            {
                return end_shining;
            }
        }

        protected DateTime? last_packet = null;

        public DateTime? LastPacket
        {
            get
            {
                return last_packet;
            }
        }

        /// <summary>
        /// While the sun shines, the interval runs up to the latest reading's TrueTime; once it has
        /// stopped, it is the closed start-to-end span; with no start recorded it is zero.
        /// </summary>
        public TimeSpan Duration
        {
            get
            {
                if (start_shining.HasValue)
                {
                    if (!Shining.Shines)
                        return end_shining.Value - start_shining.Value;
                    else
                        return measuring.TrueTime - start_shining.Value;

                }
                else
                    return TimeSpan.Zero;
            }
        }
        /// <summary>
        /// Sum of the closed sunshine intervals for the current day; it is reset, or restarted from
        /// midnight, when a reading falls on another day.
        /// </summary>
        protected TimeSpan dayShining = TimeSpan.Zero;
        /// <summary>
        /// Adds the still-open interval to the closed intervals counted today. If the open interval
        /// began on an earlier date, only the time since midnight counts, so shining since 23:00
        /// yesterday with the latest reading at 01:30 gives 01:30.
        /// </summary>
        public TimeSpan DayDuration
        {
            get
            {
                if (Shining == null) return TimeSpan.Zero;

                if (Shining.Shines)
                {
                    if (start_shining.Value.Date < Shining.TrueTime.Date)
                    {
                        return Shining.TrueTime.TimeOfDay;
                    }
                    else return dayShining + (measuring.TrueTime - start_shining.Value);
                }
                else
                    return dayShining;
            }
        }
        public override void Readin(Sunshining value)
        {
	        last_packet = value.TrueTime;
	        if (Shining != null)
	        {
		        if (Shining.Shines != value.Shines)
		        {
			        if (!value.Shines)
			        {
				        end_shining = value.TrueTime;
				        // An interval that crossed midnight counts only from midnight: ending at
				        // 00:40 after starting the day before sets the day total to 40 minutes.
				        // Only the day of month is compared.
				        if (value.TrueTime.Day != start_shining.Value.Day)
					        dayShining = value.TrueTime.TimeOfDay;
				        else
					        dayShining += end_shining.Value - start_shining.Value;
			        }
			        if (value.Shines)
			        {
				        start_shining = value.TrueTime;
				        // The sun returns on a different day from the last end, so the day total
				        // restarts at zero.
				        if (value.TrueTime.Day != end_shining.Value.Day)
					        dayShining = TimeSpan.Zero;
			        }
		        }
		        else
		        {
			        // The state has not changed but a new day has begun, so the day's total is
			        // cleared.
			        if (value.TrueTime.Day != Shining.TrueTime.Day)
				        dayShining = TimeSpan.Zero;
		        }
	        }
	        else
	        {
		        // First reading: this only records the start or end time matching its flag, and no
		        // duration is added.
		        if (value.Shines)
		        {
			        start_shining = value.TrueTime;
		        }
		        else end_shining = value.TrueTime;
	        }
	        // Must come after the comparisons above, which read the previous reading through
	        // Shining.
	        Shining = value;
	        base.Readin(value);
        }

	    /// <summary>
	    /// Closes an open sunshine interval at the given time, using the same midnight rule as
	    /// Readin. It marks the held reading as not shining, so later readings treat sunshine as
	    /// having stopped.
	    /// </summary>
	    protected void SetTimeOutShining(DateTime vtime)
        {
            if (Shining.Shines)
            {
                end_shining = new DateTime? (vtime);
                if (vtime.Day != start_shining.Value.Day)
                    dayShining = vtime.TimeOfDay;
                else
                    dayShining += end_shining.Value - start_shining.Value;
                Shining.Shines = false;
            }
        }

	    public void GetInstrumentDataRu(InstrimentInfo info)
	    {
		    info.AddValue("Солнце", Measuring.Shines ? "есть" : "нет");
	    }
		public override void GetInstrumentData(InstrimentInfo info)
		{
			// Uses the object overload of AddValue, so the text is written quoted, for example
			// Sun: 'yes'.
			info.AddValue("Sun", Measuring.Shines ? "yes" : "no");
		}
    }
}
