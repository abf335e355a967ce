/*
 * Creates and owns a fixed array of subchannels on one link, numbered from 0. It exposes them
 * through a 1-based indexer, a count and a non-generic enumerator.
 */
using System;
using System.Collections;
using CYVENIA.Communication;

namespace CYVENIA.Meteo.D627103
{
    /// <summary>
    /// Список подканалов.
    /// </summary>
    class D625103SubchannelList : IEnumerable
    {
        /// <summary>
        /// Массив.
        /// </summary>
        private D625103Subchannel[] Subchannels = new D625103Subchannel[D625103SubchannelList.NumberOfSubchannels];

        /// <summary>
        /// Конструктор.
        /// </summary>
        public D625103SubchannelList(ILink iLink)
        {
            // Numbers the subchannels 0 to Length-1, so the three entries get 0, 1 and 2.
            for(int i=0; i<Subchannels.Length; i++)
            {
                Subchannels[i] = new D625103Subchannel(iLink, i);
            }
        }

        /// <summary>
        /// Подканал с указанным индексом.
        /// </summary>
        /// <param name="subchannel">Индекс подканала</param>
        /// <returns>Подканал.</returns>
        public ILink this[int subchannel]
        {
            get
            {
                // The indexer is 1-based: this[1] returns the entry whose Index is 0, while 0 and
                // 4 throw.
                if (subchannel > 0 && subchannel <= Subchannels.Length)
                {
                    return Subchannels[subchannel -1];
                }
                throw new ArgumentOutOfRangeException("Subchannel");
            }
        }

        /// <summary>
        /// Перечислитель.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            // Enumerates in array order with elements typed as object, so callers must cast.
            return Subchannels.GetEnumerator();
        }

        /// <summary>
        /// Количество подканалов.
        /// </summary>
        public int Count
        {
            get
            {
                return Subchannels.Length;
            }
        }

        /// <summary>
        /// NumberOfSubchannels
        /// </summary>
        internal static int NumberOfSubchannels
        {
            get
            {
                // Fixes the array length at 3.
                return 3;
            }
        }
    }
}
