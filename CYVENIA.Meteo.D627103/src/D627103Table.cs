using System;
using System.Linq;
using System.Collections;

namespace CYVENIA.Meteo.D627103
{
    [Serializable] 
    sealed class D627103Table
    {
        /// <summary>
        /// Indexed [day][hour]: 31 days of 24 hourly sums; a null hour means no data was recorded
        /// for it.
        /// </summary>
        Double?[][] day_sums = new Double?[31][];
        Double?[][] decade_sums = new Double?[3][];
        Double?[] month_sums;
        public C24HList Days { get => new C24HList(day_sums); }
        public C24HList Decades { get => new C24HList(decade_sums); }
        public I24H Month { get => new C24H(month_sums); }

        /// <summary>
        /// The array passed in must hold at least 31 rows of 24 hours each, or SumsOverPeriod
        /// throws while building the totals.
        /// </summary>
        public D627103Table(Double?[][] sums)
        {
            day_sums = sums;
            // Ten-day periods are days 1-10, 11-20 and 21 to the end; the last takes 11 days in a
            // 31-day month.
            decade_sums[0] = SumsOverPeriod(0, 9);
            decade_sums[1] = SumsOverPeriod(10, 19);
            decade_sums[2] = SumsOverPeriod(20, 30);
            month_sums = SumsOverPeriod(0, 30);
        }

        /// <summary>
        /// Days are zero-based and both bounds are inclusive. An hour stays null only when every
        /// day in the range is null, so missing data is never counted as zero. Example: 2.5, null,
        /// 1.0 gives 3.5.
        /// </summary>
        private Double?[] SumsOverPeriod(int start, int end)
        {
            Double?[] sums = new Double?[24];
            for (int hour = 0; hour < sums.Length; hour++)
                for (int day = start; day <= end; day++)
                    if (day_sums[day][hour] != null)
                        sums[hour] = sums[hour] == null ? day_sums[day][hour] : sums[hour] + day_sums[day][hour];
            return sums;
        }
    }

    /// <summary>
    /// Предоставляет доступ к суммам данных радиации по часам суток. 
    /// </summary>
    public sealed class C24H : I24H, IEnumerable
    {
        private Double?[] sums;

        internal C24H(Double?[] sums)
        {
            this.sums = sums;
        }

        #region struct properies
        /// <summary>
        /// Возвращает сумму (итог) по всем часам.
        /// </summary>
        public double Sum
        { get { return (double)sums.Sum(); } }
        /// <summary>
        /// Возвращает элемент по индексу.
        /// </summary>
        /// <param name="hour"> Час - число в диапазоне от 1 до 24. </param>
        /// <returns> Сумма у эелемента с заданным индексом.</returns>
        /// <exception cref="ArgumentOutOfRangeException">
        /// Вызывается если указанный iндекс больше размера массива.
        /// </exception>
        public Double? this[int hour]
        {
            get
            {
                // Hours are numbered 1 to 24 and map to slots 0 to 23.
                if (hour < 1 || hour > 24)
                    throw new ArgumentOutOfRangeException("index");
                return sums[hour - 1];
            }
        }
        /// <summary>
        /// Возвращает размер массива сумм по часам.
        /// </summary>
        public int Count { get { return sums.Length; } }
        #endregion
        #region basic interfaces
        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            return sums.GetEnumerator();
        }

        #endregion
    }

    public sealed class C24HList : IEnumerable
    {
        Double?[][] sums;

        internal C24HList(Double?[][] sums)
        {
            this.sums = sums;
        }

        #region struct properies
        /// <summary>
        /// Возвращает элемент по индексу.
        /// </summary>
        /// <param name="index"> Номер элемента - число в диапазоне от 1 до размера массива </param>
        /// <returns> Сумма у эелемента с заданным индексом.</returns>
        /// <exception cref="ArgumentOutOfRangeException">
        /// Вызывается если указанный iндекс больше размера массива.
        /// </exception>
        public I24H this[int index]
        {
            get
            {
                // Indexing starts at 1, so for days index 1 is the first day of the month.
                if (index < 1 || index > sums.Length)
                    throw new ArgumentOutOfRangeException("index");
                return new C24H(sums[index - 1]);
            }
        }
        #endregion

        #region basic interfaces
        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public C24HEnum GetEnumerator()
        {
            return new C24HEnum(sums);
        }

        /// <summary>
        /// Возвращает размер массива сумм.
        /// </summary>
        public int Count { get { return sums.Length; } }
        #endregion

    }

    public class C24HEnum : System.Collections.IEnumerator
    {
        /// <summary>
        /// Position starts at -1, so reading Current before the first MoveNext call gives an index
        /// of -1.
        /// </summary>
        public Double?[][] value;

        // Enumerators are positioned before the first element
        // until the first MoveNext() call.
        int position = -1;

        public C24HEnum(Double?[][] sums)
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

        System.Object System.Collections.IEnumerator.Current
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
                // Reading Current before MoveNext or after the end turns the index error into
                // InvalidOperationException, as IEnumerator requires.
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
