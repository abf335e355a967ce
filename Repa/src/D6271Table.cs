/*
 * Builds a month of hourly sums from a 31×24 grid of nullable values and exposes it as per-day,
 * per-decade and whole-month views with one-based indexing. D6271Table computes the decade and
 * month totals once, in its constructor. Days, Decades and Month wrap the same arrays on each
 * access rather than copying them. C24HList enumerates its rows through C24HEnum, which yields
 * each row as a C24H.
 */
namespace Repa
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    [Serializable]
    internal sealed class D6271Table
    {
        /// <summary>
        /// Expects at least 31 non-null rows, each with at least 24 entries. Field initializers run
        /// before this body, so decade_sums already has three slots. Decades cover days 1–10, 11–20
        /// and 21–31.
        /// </summary>
        public D6271Table(double?[][] sums)
        {
            this.day_sums = sums;
            decade_sums[0] = this.SumsOverPeriod(0, 9);
            decade_sums[1] = this.SumsOverPeriod(10, 19);
            decade_sums[2] = this.SumsOverPeriod(20, 30);
            this.month_sums = this.SumsOverPeriod(0, 30);
        }

        /// <summary>
        /// Adds each hour across the inclusive day range and skips nulls. An hour stays null only
        /// when it is null on every day in the range, so 2.0, null and 3.5 give 5.5.
        /// </summary>
        private double?[] SumsOverPeriod(int start, int end)
        {
            double?[] result = new double?[24];
            for (int hour = 0; hour < result.Length; hour++)
            {
                for (int day = start; day <= end; day++)
                    if (day_sums[day][hour].HasValue)
                        if (!result[hour].HasValue)
                            result[hour] = day_sums[day][hour];
                        else
                            result[hour] += day_sums[day][hour];
            }
            return result;
        }

        private double?[] month_sums;
        private double?[][] day_sums = new double?[31][];
        private double?[][] decade_sums = new double?[3][];

        public C24HList Days
        {
            get { return new C24HList(day_sums); }
        }

        public C24HList Decades
        {
            get { return new C24HList(decade_sums); }
        }

        public I24H Month
        {
            get { return new C24H(month_sums); }
        }
    }

    public sealed class C24H : I24H, IEnumerable
    {
        double?[] sums;

        internal C24H(double?[] sums)
        {
            this.sums = sums;
        }

        public double Sum
        {
            // Enumerable.Sum over nullable doubles ignores nulls and returns 0 when every entry is
            // null, so the cast cannot fail.
            get { return (double)this.sums.Sum(); }
        }

        public double? this[int hour]
        {
            get
            {
                // Hours are numbered 1 to 24, so hour 1 reads sums[0].
                if (hour < 1 || hour > 24)
                    throw new ArgumentOutOfRangeException("index");
                return sums[hour - 1];
            }
        }

        public int Count
        {
            get { return sums.Length; }
        }

        /// <summary>
        /// Yields the raw entries in hour order, boxed, with missing hours as null.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return sums.GetEnumerator();
        }
    }

    public sealed class C24HList : IEnumerable
    {
        double?[][] sums;

        internal C24HList(double?[][] sums)
        {
            this.sums = sums;
        }

        public I24H this[int index]
        {
            get
            {
                if (index < 1 || index > sums.Length)
                    throw new ArgumentOutOfRangeException("index");
                return new C24H(sums[index - 1]);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// This public typed enumerator lets foreach see each row as a C24H without a cast.
        /// </summary>
        public C24HEnum GetEnumerator()
        {
            return new C24HEnum(this.sums);
        }

        public int Count
        {
            get { return sums.Length; }
        }
    }

    public class C24HEnum : System.Collections.IEnumerator
    {
        public double?[][] value;
        int position = -1;

        public C24HEnum(double?[][] sums)
        {
            value = sums;
        }

        public bool MoveNext()
        {
            position++;
            return (position < value.Length);
        }

        public void Reset()
        {
            position = -1;
        }

        object System.Collections.IEnumerator.Current
        {
            get
            {
                return Current;
            }
        }

        public C24H Current
        {
            get
            {
                // Before the first MoveNext, or after the last row, position is outside the array.
                // The resulting IndexOutOfRangeException is reported as InvalidOperationException.
                try
                {
                    return new C24H(value[position]);
                }
                catch (IndexOutOfRangeException)
                {
                    throw new InvalidOperationException();
                }
            }
        }
    }
}
