/*
 * Named packet link that raises PacketReceived for incoming data, writes bytes through several
 * methods and takes a timeout setting.
 */
using System;

namespace CYVENIA.Communication
{
    public interface ILink {
        string Name { get; }

        event EventHandler<ReceiveEventArgs> PacketReceived;

        void Write(byte[] data);


        void WriteBytes(byte[] data);

        void IWrite(byte[] data);

        void SetTimeoutInterval(int _value); 
    }
}
