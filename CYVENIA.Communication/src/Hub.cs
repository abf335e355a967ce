using System;

namespace CYVENIA.Communication {
  public abstract class Hub : Link, ILink, IDisposable {
    readonly ChannelList channels;
    public abstract void Open();
    public abstract void Close();
    public virtual bool IsOpen { get { return false; } }
    public ChannelList Channels { get { return channels; } }
    public uint Regim {
      get { return regim; }
      set {
        regim = value;
        // Every set to 1 resizes the channel list to 9, and any other value gives it back its
        // full count.
        channels.ReSize(regim == 1u ? 9 : ChannelList.NumberOfChannels);
      } 
    }
    uint regim = 0u;
    public abstract void WriteBytes(byte[] data);
    public abstract void Write(byte[] data);
    internal abstract void WriteBytes(byte[] data, int channel);
    internal abstract void Write(byte[] data, int channel);
    public abstract void IWrite(byte[] data);
    public Hub() {
      channels = new ChannelList(this);
    }
    protected override void OnPacketReceived(Packet packet) {
      ResetTimer();
      if (regim == 1u && packet.Channel >= 0) {
        // The channel number is read from the second data byte as an ASCII digit, e.g. '3' (51)
        // minus '0' (48) gives 3; a packet without the digit of a listed channel is dropped.
        int number = packet.Data.Length > 1 ? packet.Data[1] - '0' : 0;
        if (number > 0 && number <= channels.Count) {
          Packet fullPacket = new Packet(packet.Data, number);
          channels.OnPacketReceived(fullPacket);
        }
      } else {
        // Outside mode 1, packets with a positive channel go to the channel list, and channel 0 or
        // below goes to the base handler; so does a packet marked -1 (bad checksum) in mode 1.
        if (packet.Channel > 0) {
          channels.OnPacketReceived(packet);
        } else {
          base.OnPacketReceived(packet);
        }
      }
    }

    // Dispose() calls Dispose(true)
    public void Dispose() {
      Dispose(true);
      // tell the GC that the Finalize process no longer needs to be run for this object.
      GC.SuppressFinalize(this);
    }
    bool disposed = false;  // true if was already called Dispose()
    protected virtual void Dispose(bool disposing) {
      if (!disposed)
      {
        if (disposing)
        {
          // Dispose all managed resources, and no timeout fires any more.
          DisposeManagedResources();
          StopTimer();
        }
      }
      // Once disposed is true, DisposeManagedResources never runs again, and the finalizer's
      // Dispose(false) never runs it at all.
      disposed = true;
    }
    protected abstract void DisposeManagedResources();
    
    // Destructor
    ~Hub()
    {
      // Do not re-create Dispose clean-up code here. Calling Dispose(false) is optimal. 
      Dispose(false);
    }

  }

}
