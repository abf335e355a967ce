/*
 * Holds a month of hourly shortwave radiation sums and derives totals from them. The table takes
 * one 24-slot row per day and computes three decade totals and a month total per hour once, at
 * construction. C24HList and C24H wrap those arrays and index days, decades and hours from 1.
 * C24HEnum walks a jagged array and yields each row as a C24H.
 */
using System;
using System.Collections;
using System.Linq;

namespace CYVENIA.Meteo.D6271
{
    [Serializable]
    internal sealed class D6271Table
    {
        /// <summary>
        /// One 24-slot row per day index 0–30; the constructor replaces this initial array with its
        /// argument.
        /// </summary>
        private double?[][] day_sums = new double?[31][]; /// Суточные суммы коротковолновой радиации, кВт*час/м2
        /// <summary>
        /// Rows 0–2 hold days 1–10, 11–20 and 21–31.
        /// </summary>
        private double?[][] decade_sums = new double?[3][]; /// Суммы за декаду для часов и минут
        private double?[] month_sums; /// Суммы за месяц для часов и минут

        /// <summary>
        /// Суммы по часам для каждого дня, по шкале 1-31 (00-24)
        /// </summary>
        public C24HList Days
        {
            get
            {
                return new C24HList(day_sums);
            }
        }

        /// <summary>
        /// Суммы по часам для декад,по шкале 1-3 (00-24)
        /// </summary>
        public C24HList Decades
        {
            get
            {
                return new C24HList(decade_sums);
            }
        }

        /// <summary>
        /// Суммы по часам за месяц (00-24)
        /// </summary>
        public I24H Month => new C24H(month_sums);

        /// <summary>
        /// sums needs at least 31 non-null rows of at least 24 values each, or SumsOverPeriod
        /// throws. The array is kept by reference, so later edits show in Days but not in the
        /// precomputed Decades or Month.
        /// </summary>
        public D6271Table(double?[][] sums)
        {
            day_sums = sums;
            decade_sums[0] = SumsOverPeriod(0, 9);
            decade_sums[1] = SumsOverPeriod(10, 19);
            // The third decade spans 11 days. Days past a shorter month add nothing only if their
            // slots are null.
            decade_sums[2] = SumsOverPeriod(20, 30);
            month_sums = SumsOverPeriod(0, 30);
        }

        /// <summary>
        /// Adds the day rows start..end inclusive for each hour slot and skips nulls. A slot stays
        /// null only when every day in the range is null there. Example: slot values 0.2, null and
        /// 0.3 give 0.5.
        /// </summary>
        private double?[] SumsOverPeriod(int start, int end)
        {
            double?[] periodSums = new double?[24];
            for (int i = 0; i < periodSums.Length; i++)
            {
                for (int j = start; j <= end; j++)
                {
                    if (day_sums[j][i] == null)
                        continue;

                    if (periodSums[i] == null)
                        periodSums[i] = day_sums[j][i];
                    else periodSums[i] += day_sums[j][i];
                }
            }
            return periodSums;
        }
    }

    /// <summary>
    /// Коллекция значений по 24ч
    /// </summary>
    public sealed class C24H : I24H, IEnumerable
    {

        /// <summary>
        /// Sum over nullable doubles ignores nulls and returns 0 for an all-null set, so the cast
        /// does not throw.
        /// </summary>
        public double Sum { get { return (double)sums.Sum(); } }

        private double?[] sums;

        internal C24H(double?[] sums)
        {
            this.sums = sums;
        }

        /// <summary>
        /// Возвращает сумму в котором время конца периода соответствует указанному индексу
        /// </summary>
        /// <param name="hour">Часы,(0-24)</param>
        /// <returns></returns>
        public double? this[int hour]
        {
            get
            {
                // Hour h is the period ending at h, so 1 reads sums[0] (00–01) and 24 reads
                // sums[23].
                if (hour < 1 || hour > 24)
                    throw new ArgumentOutOfRangeException("index");
                return sums[hour - 1];
            }
        }

        public int Count { get { return sums.Length; } }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return sums.GetEnumerator();
        }
    }

    /// <summary>
    /// Списко коллекций значений по 24ч
    /// </summary>
    public sealed class C24HList : IEnumerable
    {
        private double?[][] sums;

        internal C24HList(double?[][] sums)
        {
            this.sums = sums;
        }

        /// <summary>
        /// Возвращает коллекцию сумм по 1-24ч
        /// </summary>
        /// <param name="index">Порядковый номер за месяц</param>
        /// <returns></returns>
        public I24H this[int index]
        {
            get
            {
                // Indexing is 1-based: Days[1] is the first day and Decades[3] is the third
                // decade.
                if (index < 1 || index > sums.Length)
                    throw new ArgumentOutOfRangeException("index");
                // Each access wraps the stored row without copying it.
                return new C24H(sums[index - 1]);
            }
        }

        /// <summary>
        /// Non-generic enumeration goes through the typed enumerator, so foreach yields C24H items.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public C24HEnum GetEnumerator()
        {
            return new C24HEnum(sums);
        }

        public int Count
        {
            get
            {
                return sums.Length;
            }
        }
    }
    
    public class C24HEnum : IEnumerator
    {
        public double?[][] value;
        private int position = -1;

        public C24HEnum(double?[][] sums)
        {
            value = sums;
        }

        public bool MoveNext()
        {
            // position starts at -1, so the first MoveNext lands on row 0.
            position++;
            return (position < value.Length);
        }

        public void Reset()
        {
            position = -1;
        }

        object IEnumerator.Current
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
                // Reading before the first MoveNext or past the end indexes out of range. That
                // error is reported as the InvalidOperationException that IEnumerator expects.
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
