/*
 * Tests the hubs' receive paths. Emulator must raise its data repeatedly until closed, hand
 * packets to channels after Regim and ReSize changes, and raise no timeouts after Dispose.
 * TCPClient talks to a loopback TcpListener that reads the written frame and sends it back with a
 * corrupted last byte, intact, or in pieces; a separate test checks that Close before connecting
 * stops the timeout. Events are gathered through counters, ManualResetEventSlim or
 * BlockingCollection with bounded waits.
 */
using System;
using System.Collections.Concurrent;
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
                // At least two events within 2 s shows the data is raised more than once.
                Assert.True(SpinWait.SpinUntil(() => count >= 2, 2000));
                emulator.Close();
                // The first pause lets an event already under way finish. After that the count
                // must stay put for another 200 ms.
                Thread.Sleep(100);
                int closed = count;
                Thread.Sleep(200);
                Assert.Equal(closed, count);
                Assert.Equal(new byte[] { 0x0A, 0xFF }, packet.Data);
            }
        }

        [Fact]
        public void ChannelsAddedToAHubReceiveTheirPackets()
        {
            using (var emulator = new Emulator(new byte[] { (byte)'?', (byte)'5' }, 50))
            {
                // Leaving the virtual block's mode gives back every channel.
                emulator.Regim = 1;
                emulator.Regim = 0;
                // Leaving Regim 1 restores all 32 channels.
                Assert.Equal(32, emulator.Channels.Count);
                emulator.Channels.ReSize(2);
                // Channel index 5 is used below even after ReSize(2), once Regim is back to 1.
                emulator.Regim = 1;
                var received = new ManualResetEventSlim();
                emulator.Channels[5].PacketReceived += (s, e) => received.Set();
                emulator.Open();
                Assert.True(received.Wait(2000));
            }
        }

        [Fact]
        public void DisposedHubRaisesNoTimeout()
        {
            int timeouts = 0;
            var received = new ManualResetEventSlim();
            var emulator = new Emulator(new byte[] { 1 }, 0);
            // The Packet getter throws ReceiveTimeoutException on a timeout event, so the handler
            // counts timeouts by catching it.
            emulator.PacketReceived += (s, e) => { try { if (e.Packet != null) received.Set(); } catch (ReceiveTimeoutException) { Interlocked.Increment(ref timeouts); } };
            emulator.SetTimeoutInterval(300);
            emulator.Open();
            Assert.True(received.Wait(2000));
            emulator.Dispose();
            int disposed = timeouts;
            // 800 ms spans more than two 300 ms intervals, so a timeout still running after
            // Dispose would show here.
            Thread.Sleep(800);
            Assert.Equal(disposed, timeouts);
        }

        [Fact]
        public void BadFrameIsReportedAndTheNextFrameStillComesBackAsAPacket()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            using (var client = new TCPClient(IPAddress.Loopback, port))
            {
                var received = new BlockingCollection<ReceiveEventArgs>();
                client.PacketReceived += (s, e) => received.Add(e);
                client.Open();
                using (var server = listener.AcceptSocket())
                {
                    // Writing only after the client reports open makes sure the write reaches the
                    // accepted socket.
                    SpinWait.SpinUntil(() => client.IsOpen, 2000);
                    client.Write(new byte[] { 1, 2, 3 });
                    var frame = new byte[64];
                    int n = server.Receive(frame);
                    // First with a broken CRC, then as it was written.
                    frame[n - 1] ^= 0xFF;
                    server.Send(frame, n, SocketFlags.None);
                    // XOR with 0xFF again restores the byte, so the second frame matches what was
                    // written.
                    frame[n - 1] ^= 0xFF;
                    server.Send(frame, n, SocketFlags.None);
                    ReceiveEventArgs bad, good;
                    Assert.True(received.TryTake(out bad, 3000));
                    // The bad frame still raises an event, but reading its Packet throws with "CRC
                    // Error".
                    Assert.Equal("CRC Error", Assert.Throws<InvalidOperationException>(() => bad.Packet).Message);
                    Assert.True(received.TryTake(out good, 3000));
                    Assert.Equal(new byte[] { 1, 2, 3 }, good.Packet.Data);
                    Assert.Equal(0, good.Packet.Channel);
                }
            }
            listener.Stop();
        }

        [Fact]
        public void FrameInPiecesComesBackWhole()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            using (var client = new TCPClient(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port))
            {
                var received = new BlockingCollection<ReceiveEventArgs>();
                client.PacketReceived += (s, e) => received.Add(e);
                client.Open();
                using (var server = listener.AcceptSocket())
                {
                    // Disabling Nagle and pausing 100 ms between sends keeps each piece in its own
                    // segment.
                    server.NoDelay = true;
                    SpinWait.SpinUntil(() => client.IsOpen, 2000);
                    client.Write(new byte[] { 1, 2, 3 });
                    var frame = new byte[64];
                    int n = server.Receive(frame);
                    // Part of the header, the rest of it, then the rest of the frame.
                    foreach (var piece in new[] { new[] { 0, 2 }, new[] { 2, 5 }, new[] { 7, n - 7 } })
                    {
                        server.Send(frame, piece[0], piece[1], SocketFlags.None);
                        Thread.Sleep(100);
                    }
                    ReceiveEventArgs whole;
                    Assert.True(received.TryTake(out whole, 3000));
                    Assert.Equal(new byte[] { 1, 2, 3 }, whole.Packet.Data);
                }
            }
            listener.Stop();
        }

        [Fact]
        public void CloseBeforeTheConnectionStopsTheTimeout()
        {
            // Open is never called, so no connection is attempted.
            using (var client = new TCPClient(IPAddress.Loopback, 1))
            {
                var received = new BlockingCollection<ReceiveEventArgs>();
                client.PacketReceived += (s, e) => received.Add(e);
                client.SetTimeoutInterval(200);
                client.Close();
                ReceiveEventArgs timeout;
                // No event may arrive within 600 ms, three times the 200 ms interval.
                Assert.False(received.TryTake(out timeout, 600));
            }
        }
    }
}
