using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CYVENIA.Communication;
using Xunit;

namespace Tests
{
    public class TcpClientTests
    {
        [Fact]
        public void EmulatorRaisesItsDataUntilClosed()
        {
            using (var emulator = new Emulator(new byte[] { 0x0A, 0xFF }, 50))
            {
                int count = 0;
                Packet packet = null;
                emulator.PacketReceived += (s, e) => { packet = e.Packet; Interlocked.Increment(ref count); };
                emulator.Open();
                Assert.True(SpinWait.SpinUntil(() => count >= 2, 2000));
                emulator.Close();
                Thread.Sleep(100);
                int closed = count;
                Thread.Sleep(200);
                Assert.Equal(closed, count);
                Assert.Equal(new byte[] { 0x0A, 0xFF }, packet.Data);
            }
        }

        [Fact]
        public void FrameWrittenByTheClientComesBackAsAPacket()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            using (var client = new TCPClient(IPAddress.Loopback, port))
            {
                var received = new ManualResetEventSlim();
                Packet packet = null;
                client.PacketReceived += (s, e) => { packet = e.Packet; received.Set(); };
                client.Open();
                using (var server = listener.AcceptSocket())
                {
                    SpinWait.SpinUntil(() => client.IsOpen, 2000);
                    client.Write(new byte[] { 1, 2, 3 });
                    var frame = new byte[64];
                    int n = server.Receive(frame);
                    server.Send(frame, n, SocketFlags.None);
                    Assert.True(received.Wait(3000));
                }
                Assert.Equal(new byte[] { 1, 2, 3 }, packet.Data);
                Assert.Equal(0, packet.Channel);
            }
            listener.Stop();
        }
    }
}
