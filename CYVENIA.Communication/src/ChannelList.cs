namespace CYVENIA.Communication
{
    /// <summary>
    /// Represents a read-only collection of <see cref="Channel"/> objects.
    /// </summary>
    public sealed class ChannelList : System.Collections.IEnumerable
    {
        /// <summary>
        /// Static, so one value is shared by every list. Changing it affects lists built afterwards
        /// and the Channel range check, not existing arrays.
        /// </summary>
        private static int numberOfChannels = 32;
        /// <summary>
        /// The array is sized from the static count current when this instance is created.
        /// </summary>
        private Channel[] Channels = new Channel[NumberOfChannels];
        private readonly Hub source;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelList"></see> class.
        /// </summary>
        public ChannelList(Hub source)
        {
            this.source = source;
            for (int i = 0; i < Channels.Length; i++)
            {
                Channels[i] = new Channel(source, i + 1);
            }
        }

        public void ReSize(int count)
        {
            // Shrinking drops the highest channels. Growing creates a Channel for each slot it adds.
            int length = Channels.Length;
            System.Array.Resize(ref Channels, count);
            for (int i = length; i < count; i++) Channels[i] = new Channel(source, i + 1);
        }

        /// <summary>
        /// Gets the channel.
        /// </summary>
        /// <param name="channel">The one-based index of the channel.</param>
        /// <returns>The channel.</returns>
        public ILink this[int channel]
        {
            get
            {
                // One-based: channel 1 maps to slot 0.
                if (channel > 0 && channel <= Channels.Length)
                {
                    return Channels[channel - 1];
                }
                throw new System.ArgumentOutOfRangeException("Channel");
            }
        }


        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>
        /// An <see cref="T:System.Collections.IEnumerator"/> object that can be used to iterate through the collection.
        /// </returns>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            // Yields the Channel objects in channel order.
            return Channels.GetEnumerator();
        }

        /// <summary>
        /// Gets the number of elements in the List.
        /// </summary>
        /// <returns>The number of the elements.</returns>
        public int Count
        {
            get { return Channels.Length; }
        }

        internal void OnPacketReceived(Packet packet)
        {
            // A packet whose channel number lies outside 1..Count is dropped without raising any
            // event.
            if (packet.Channel < 1 || packet.Channel > Channels.Length)
            {
                return;
            }
            Channels[packet.Channel - 1].OnChannelPacketReceived(packet);
        }

        internal static int NumberOfChannels
        {
            get { return numberOfChannels; }
            set { numberOfChannels = value; }
        }
    }
}
