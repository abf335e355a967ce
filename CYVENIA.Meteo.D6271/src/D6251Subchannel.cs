/*
 * One subchannel of a shared link. It keeps the parent link and its own number, passes packets on
 * to its own listeners through the base link, and gives a display name that depends on the
 * culture.
 */
using System;
using CYVENIA.Communication;
using CYVENIA.Meteo.Service.DateAndTime;

namespace CYVENIA.Meteo.D6271
{
    class D6251Subchannel : Link, ILink
    {
        private ILink iLink;
        private readonly int subchannel;

        public D6251Subchannel(ILink iLink, int subchannel)
        {
            if (iLink == null)
            {
                throw new ArgumentNullException("ILink");
            }

            // Numbers from 0 up to and including D6271SubchannelList.NumberOfSubchannels are
            // accepted. Both list classes number their subchannels from 0.
            if (subchannel < 0 || subchannel > D6271SubchannelList.NumberOfSubchannels)
            {
                throw new ArgumentOutOfRangeException("Channel");
            }

            this.iLink = iLink;
            this.subchannel = subchannel;
        }

        /// <summary>
        /// The block node calls this for each subchannel the packet covers, and every subchannel
        /// receives the whole packet.
        /// </summary>
        internal void OnSubchannelPacketReceived(Packet packet)
        {
            base.OnPacketReceived(packet);
        }

        public void Write(byte[] data)
        {
        }
        public void WriteBytes(byte[] data)
        {
        }
        public void IWrite(byte[] data)
        {
        }

        public override string ToString()
        {
            return string.Format("{0}, Подканал: {1}", iLink, subchannel);
        }

        public override string Name
        {
            get
            {
                // Belarusian, Ukrainian and Russian UI cultures get the Russian wording. Other
                // cultures get English, for example "Subchannel 0" for the first one.
                switch (System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName)
                {
                    case "be":
                    case "uk":
                    case "ru":
                        return string.Format("Подканал {0}", subchannel);
                    default:
                        return string.Format("Subchannel {0}", subchannel);
                }
            }
        }

        public int Index { get => subchannel; }
    }
}
