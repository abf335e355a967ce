using System;
using System.Collections;
using CYVENIA.Communication;
using CYVENIA.Meteo.Service.DateAndTime;

namespace CYVENIA.Meteo.D6271
{
    /// <summary>
    /// The subchannel collection for the 8-channel unit; its count also bounds the constructor
    /// check in D6251Subchannel.
    /// </summary>
    class D6271SubchannelList : IEnumerable
    {
        private D6251Subchannel[] Subchannels = new D6251Subchannel[NumberOfSubchannels];

        public D6271SubchannelList(ILink iLink)
        {
            for (int i = 0; i < Subchannels.Length; i++)
            {
                Subchannels[i] = new D6251Subchannel(iLink, i);
            }
        }

        /// <summary>
        /// 1-based, like D6251SubchannelList; the packet handler relies on this by reading [i + 1].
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

        internal static int NumberOfSubchannels { get => 8; }
    }
}
