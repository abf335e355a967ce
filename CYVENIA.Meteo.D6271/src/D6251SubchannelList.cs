/*
 * A fixed list of three subchannel links built over one shared link. They are numbered 0 to 2 on
 * construction, reached through a one-based indexer and enumerated in creation order.
 */
using System;
using System.Collections;
using CYVENIA.Communication;
using CYVENIA.Meteo.Service.DateAndTime;

namespace CYVENIA.Meteo.D6271
{
    class D6251SubchannelList : IEnumerable
    {
        private D6251Subchannel[] Subchannels = new D6251Subchannel[NumberOfSubchannels];

        public D6251SubchannelList(ILink iLink)
        {
            for (int i = 0; i < Subchannels.Length; i++)
            {
                Subchannels[i] = new D6251Subchannel(iLink, i);
            }
        }

        /// <summary>
        /// One-based: this[1] returns subchannel 0 and this[3] returns subchannel 2. An argument of
        /// 0 or 4 throws ArgumentOutOfRangeException.
        /// </summary>
        public ILink this[int subchannel]
        {
            get
            {
                if (subchannel > 0 && subchannel <= Subchannels.Length)
                {
                    return Subchannels[subchannel - 1];
                }
                throw new ArgumentOutOfRangeException("Subchannel");
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return Subchannels.GetEnumerator();
        }

        public int Count
        {
            get
            {
                return Subchannels.Length;
            }
        }

        internal static int NumberOfSubchannels { get => 3; }
    }
}
