/*
 * Holds received bytes, a channel number and the local time the packet was created, and formats
 * them as text.
 */
using System;
namespace CYVENIA.Communication {
  [Serializable]
  public sealed class Packet {
    readonly byte[] data;
    readonly int channel;
    readonly DateTime time = DateTime.Now;
    public Packet(byte[] packet, int channel) {
      // Channels from -2 to NumberOfChannels are accepted. The array is stored as given.
      if (channel < -2 || channel > ChannelList.NumberOfChannels) throw new ArgumentOutOfRangeException("channel");
      data = packet;
      this.channel = channel;
    }
    public DateTime Time { get { return time; } }
    public byte[] Data { get { return data; } }
    public int Channel { get { return channel; } }

    /// <summary>
    /// Gives e.g. Time: '12:04:05.007', Data: '0A 1B'. With ascii set, the bytes are shown as ASCII
    /// text instead.
    /// </summary>
    public string ToString(bool ascii) {
      String binary = (ascii) ?
      System.Text.Encoding.ASCII.GetString(data) :
      BitConverter.ToString(data).Replace('-', ' ');
      String ts = String.Format("{0}.{1}",
        time.ToString("HH:mm:ss"), time.Millisecond.ToString("D3"));
      return String.Format("Time: '{0}', Data: '{1}'", ts, binary);
    }

    public override string ToString() {
      return ToString(false);
    }

  }
}
