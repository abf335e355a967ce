/*
 * Tests the serial hub against a pseudo-terminal. Echo opens a pty master through libc and a
 * SerialPort on its slave name, then lets the test send through the port. It reads back what the
 * port wrote, passes those bytes through a change function and writes the result back as the
 * device's reply. It then waits for the first packet raised by the hub or by channel 3. The tests
 * check that packet's data and channel for a plain echo, a spoiled byte, a leading frame with no
 * device digit, a changed rate and a write through channel 3.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using CYVENIA.Communication;
using Xunit;

namespace Tests
{
    // Opening a pty under Mono needs stubs/ptyshim preloaded (README, "Device stand-in").
    public class SerialPortTests
    {
        [DllImport("libc")] static extern int posix_openpt(int flags);
        [DllImport("libc")] static extern int grantpt(int fd);
        [DllImport("libc")] static extern int unlockpt(int fd);
        [DllImport("libc")] static extern IntPtr ptsname(int fd);
        [DllImport("libc")] static extern IntPtr read(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc")] static extern IntPtr write(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc")] static extern int close(int fd);

        /// <summary>
        /// The port writes a frame onto a pty; the other end changes it and sends it back as a
        /// device would; returns the first packet that reaches the hub or its channel 3.
        /// </summary>
        static Packet Echo(Action<SerialPort> send, Func<byte[], byte[]> change)
        {
            int master = posix_openpt(0x102); // O_RDWR | O_NOCTTY
            // grantpt and unlockpt must run before the slave name from ptsname can be opened by
            // the port; POSIX refuses to open a slave that is still locked.
            grantpt(master);
            unlockpt(master);
            using (var port = new SerialPort(Marshal.PtrToStringAnsi(ptsname(master)), 1200))
            {
                ReceiveEventArgs first = null;
                var received = new ManualResetEventSlim();
                // CompareExchange stores only the first event args, so a later packet raised on
                // the other subscription cannot replace it; Set wakes the wait either way.
                EventHandler<ReceiveEventArgs> handler = (s, e) => { Interlocked.CompareExchange(ref first, e, null); received.Set(); };
                port.PacketReceived += handler;
                // The same handler on channel 3 means a frame routed to that channel also ends the
                // wait, not only one raised on the hub.
                port.Channels[3].PacketReceived += handler;
                // Handlers are attached before Open so that no early frame goes unseen.
                port.Open();
                send(port);
                var frame = new byte[64];
                // read returns how many bytes arrived in one call, at most 64; Take trims the
                // buffer to that count before the change function sees it.
                frame = change(frame.Take((int)read(master, frame, (IntPtr)frame.Length)).ToArray());
                write(master, frame, (IntPtr)frame.Length);
                // Wait returns false after 3 s, which fails the test here rather than leaving
                // first null at the return.
                Assert.True(received.Wait(3000));
                port.Close();
                close(master);
                return first.Packet;
            }
        }

        [Fact]
        public void FrameFromTheDeviceReachesTheHub()
        {
            var packet = Echo(port => port.Write(new byte[] { 49, 50, 51 }), frame => frame);
            Assert.Equal(new byte[] { 49, 50, 51 }, packet.Data);
            Assert.Equal(0, packet.Channel);
        }

        [Fact]
        public void FrameWithABadChecksumComesWithChannelMinusOne()
        {
            // XOR with 1 flips the lowest bit of byte 1 of the echoed frame, so the reply no
            // longer matches what was sent.
            Func<byte[], byte[]> spoil = frame => { frame[1] ^= 1; return frame; };
            Assert.Equal(-1, Echo(port => port.Write(new byte[] { 49, 50, 51 }), spoil).Channel);
            // Neither the channel digit after the CR nor the virtual block's device digit overrides it.
            Assert.Equal(-1, Echo(port => port.Channels[3].Write(new byte[] { 49, 50, 51 }), spoil).Channel);
            // Setting Regim to 1 before the write also leaves the spoiled reply on channel -1.
            Assert.Equal(-1, Echo(port => { port.Regim = 1; port.Write(new byte[] { 49, 51, 51 }); }, spoil).Channel);
        }

        [Fact]
        public void VirtualBlockDropsAFrameWithoutADeviceDigitAndTakesTheNext()
        {
            // The checksum of the single byte 49 is split into two nibbles, each written as '@'
            // plus the nibble; for example, 0xA5 would give 'J' then 'E'.
            int crc = Custom.CRC08(new byte[] { 49 });
            var first = new byte[] { 32, 49, (byte)('@' + (crc >> 4)), (byte)('@' + (crc & 15)), 13 };
            // The hand-built frame goes ahead of the echoed one, so the hub reads it first; the
            // asserts expect only the echoed frame to be reported, on channel 3.
            var packet = Echo(port => { port.Regim = 1; port.Write(new byte[] { 49, 51, 51 }); }, frame => first.Concat(frame).ToArray());
            Assert.Equal(new byte[] { 49, 51, 51 }, packet.Data);
            Assert.Equal(3, packet.Channel);
        }

        [Fact]
        public void FrameAtAnotherRateComesBackWhole()
        {
            // The rate changes after Open, because send runs once the port is already open; the
            // pty passes the bytes back at any rate.
            var packet = Echo(port => { port.BaudRate = 9600; port.Write(new byte[] { 49, 50, 51 }); }, frame => frame);
            Assert.Equal(new byte[] { 49, 50, 51 }, packet.Data);
            Assert.Equal(0, packet.Channel);
        }

        [Fact]
        public void DigitAfterTheFrameSendsItToThatChannel()
        {
            var packet = Echo(port => port.Channels[3].Write(new byte[] { 49, 50, 51 }), frame => frame);
            Assert.Equal(new byte[] { 49, 50, 51 }, packet.Data);
            Assert.Equal(3, packet.Channel);
        }
    }
}
