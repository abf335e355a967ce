/*
 * Presents one numbered channel of a shared Hub as a link of its own. Writes go to the hub, and
 * Write and WriteBytes tag them with this channel's number. Packets that the hub's ChannelList
 * routes here are raised through Link's PacketReceived event. All Channel objects of one Hub share
 * its connection.
 */
namespace CYVENIA.Communication
{
    public sealed class Channel : Link, ILink
    {
        private readonly int channel;

        private Hub connection;

        public Channel(Hub connection, int channel)
        {
            if (connection == null) throw new System.ArgumentNullException("Source");
            // Channel numbers are one-based, from 1 up to the current
            // ChannelList.NumberOfChannels, which is 32 unless it has been changed.
            if (channel < 1 || channel > CYVENIA.Communication.ChannelList.NumberOfChannels)
                throw new System.ArgumentOutOfRangeException("Channel");

            this.connection = connection;
            this.channel = channel;
        }

        internal void OnChannelPacketReceived(Packet packet)
        {
            // Link resets this channel's own receive-timeout timer before subscribers see the
            // packet.
            base.OnPacketReceived(packet);
        }

        public void IWrite(byte[] data)
        {
            if (data == null)
            {
                throw new System.ArgumentNullException();
            }
            // IWrite passes no channel number, unlike Write and WriteBytes below.
            connection.IWrite(data);
        }

        public void Write(byte[] data)
        {
            if (data == null)
            {
                throw new System.ArgumentNullException();
            }
            connection.Write(data, channel);
        }

        public void WriteBytes(byte[] data)
        {
            if (data == null)
            {
                throw new System.ArgumentNullException();
            }
            connection.WriteBytes(data, channel);
        }

        public override string ToString()
        {
            return string.Format("{0}, Идентификатор: {1}", connection, channel);
        }

        public override string Name
        {
            get
            {
                // Belarusian, Ukrainian and Russian cultures get the Russian label; every other
                // culture gets the English one.
                switch (System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName)
                {
                    case "be":
                    case "uk":
                    case "ru":
                        return string.Format("Канал {0}", channel);
                    default:
                        return string.Format("Channel {0}", channel);
                }
            }
        }

        public uint HubRegim
        {
            get { return connection.Regim; }
        }

        public int Index
        {
            get { return channel; }
        }
    }
}
