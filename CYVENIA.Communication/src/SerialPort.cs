/*
 * Wraps a System.IO.Ports serial port as a Hub and ILink that frames outgoing data and turns
 * incoming bytes into Packet objects. Bytes arrive through the port's DataReceived event, or under
 * Mono through a polling thread that Open starts. DataReceived calls ReadPacketT repeatedly while
 * bytes remain and passes each packet or exception to OnPacketReceived. Text frames run from a
 * space to a carriage return and carry either two CRC8 characters, as written at 1200 baud, or a
 * hex channel digit plus four CRC16 digits. The received stack persists between reads, so a byte
 * read after one frame becomes the start of the next.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;

namespace CYVENIA.Communication
{
    public sealed class SerialPort : Hub, ILink
    {
        private System.IO.Ports.SerialPort serialPort;
        /// <summary>
        /// Reports false when no port object exists as well as when the port is closed.
        /// </summary>
        public override Boolean IsOpen {
            get {
                if(serialPort != null)
                    if(serialPort.IsOpen)
                        return true; else
                        return false;
                return false;
            }
        }
        /// <summary>
        /// Returns each name the system reports once, ordered by Custom.ComparePortNames rather
        /// than by plain string order.
        /// </summary>
        public static List<string> GetPortNames() {
            var list = System.IO.Ports.SerialPort.GetPortNames().Distinct().ToList();
            list.Sort(Custom.ComparePortNames);
            return list;
        }
        /// <summary>
        /// Bytes read since the last carriage return, newest on top; ReadPacketT pops them back off
        /// to rebuild a frame, and whatever stays here carries over into its next call.
        /// </summary>
        Stack<byte> received = new Stack<byte>();
        /// <summary>
        /// Same role as received, but used only by ReadPacket, so the two readers never share
        /// leftover bytes.
        /// </summary>
        Stack<byte> receivedByReadPacket = new Stack<byte>();
        /// <summary>
        /// One byte of lookahead: a non-digit that Read_0x20_0x0D_Packet reads after a frame is
        /// kept here and consumed first by ReadPacketByStartByte; zero means nothing is held.
        /// </summary>
        int previous=0;
        /// <summary>
        /// Frame buffer for Read_0x20_0x0D_Packet; a frame with no carriage return within 16384
        /// bytes ends in an exception.
        /// </summary>
        private byte[] buffer = new byte[16384];
        /// <summary>
        /// The baud rate must lie in 1200..921600 and be a multiple of 1200: 9600 and 115200 pass,
        /// 2000 is in range but throws ArgumentException, and 600 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public SerialPort(string PortName, int BaudRate) {
            if (PortName == null) throw new ArgumentNullException("Port Name");
            if (BaudRate < 1200 || BaudRate > 921600) throw new ArgumentOutOfRangeException("Baud Rate");
            if (BaudRate % 1200 != 0) throw new ArgumentException("Baud Rate");
            serialPort = new  System.IO.Ports.SerialPort(PortName, BaudRate);
            // Reads and writes block for up to 90 seconds; a ReadByte that times out inside
            // ReadPacketT surfaces as an exception that DataReceived reports.
            serialPort.ReadTimeout = 90000;
            serialPort.WriteTimeout = 90000;
            serialPort.ReadBufferSize = 20000;
            serialPort.RtsEnable = true;
            serialPort.DtrEnable = true;
            serialPort.DataReceived += DataReceived;
        }
        public string PortName {
            get { return serialPort.PortName; }
        }
        /// <summary>
        /// Strips COM and parses the rest, so COM12 gives 12; a name that is not COM followed by
        /// digits makes Convert.ToInt32 throw.
        /// </summary>
        public int PortNumber {
            get { return Convert.ToInt32(serialPort.PortName.Replace("COM", "")); }
        }
        public int BaudRate {
            get { return serialPort.BaudRate; }
            // Applies the same range and multiple-of-1200 checks as the constructor; the rate also
            // decides which framing Write uses.
            set {
                if (value < 1200 || value > 921600) throw new ArgumentOutOfRangeException("Baud Rate");
                if (value % 1200 != 0) throw new ArgumentException("Baud Rate");
                serialPort.BaudRate = value;
            }
        }

        protected override void DisposeManagedResources() {
            serialPort.Dispose();
        }

        public override void Open() {
            serialPort.Open();
            ResetTimer();
            // Mono never raises DataReceived, so there a loop does its work until Close.
            if(Type.GetType("Mono.Runtime") != null) {
                receiver = new Thread(ReceiveLoop) { IsBackground = true };
                receiver.Start();
            }
        }

        public override void Close() {
            // Clearing receiver before closing makes ReceiveLoop's thread check fail, so the
            // exception thrown by the closing port is swallowed rather than reported.
            receiver = null;
            serialPort.Close();
            StopTimer();
        }

        private Thread receiver;
        /// <summary>
        /// Polls every 10 ms and calls DataReceived with null event arguments, which DataReceived
        /// treats as data rather than an end-of-file event; it stops once receiver no longer refers
        /// to this thread or the port closes.
        /// </summary>
        private void ReceiveLoop() {
            try {
                while(receiver == Thread.CurrentThread && serialPort.IsOpen)
                    if(serialPort.BytesToRead > 0) DataReceived(serialPort, null); else
                        Thread.Sleep(10);
            } catch(Exception exception) {
                // Closing the port while it is read ends the loop without a report.
                if(receiver == Thread.CurrentThread) OnPacketReceived(exception);
            }
        }

        /// <summary>
        /// Runs on the serial port's event thread (under Mono, on ReceiveLoop's); each packet or
        /// exception is reported to listeners, and reading goes on while bytes remain.
        /// </summary>
        private void DataReceived(object sender, SerialDataReceivedEventArgs e) {
            // End-of-file events are ignored; each pass of the loop reads one whole frame, so
            // several frames already buffered are delivered one after another within a single
            // event.
            if(e == null || e.EventType != SerialData.Eof)
                while(serialPort.IsOpen && serialPort.BytesToRead > 0)
                    try {
                        var packet = ReadPacketT();
                        OnPacketReceived(packet);
                    } catch(System.IO.IOException exception) {
                        OnPacketReceived(exception);
                    } catch(Exception exception) {
                        OnPacketReceived(exception);
                    }
        }

        /// <summary>
        /// Blocks on ReadByte until a carriage return ends a frame that began with a space; str
        /// keeps a hex trace of every byte read, for example 0x0D appends " D".
        /// </summary>
        private Packet ReadPacketT() {
            var list = new Stack<byte>();
            var str = "";
            while(serialPort.IsOpen) {
                var c = serialPort.ReadByte();
                str += string.Format(" {0:X}", c);
                switch(c) {
                    // On CR, bytes are popped from received newest first and pushed onto list, so
                    // list.ToArray returns them in arrival order with the CR last: for space, A,
                    // B, E, J, CR, input is A B E J CR.
                    case 13:
                        list.Clear();
                        list.Push((byte)c);
                        while(received.Count > 0) {
                            byte x =  received.Pop();
                            if (x == 32) //  ' '
                            {
                                // Fewer than three bytes between the space and the CR are dropped
                                // along with everything older, and reading continues.
                                if(list.Count > 3) {
                                    var input = list.ToArray();

                                    var packet = Read_0x0D_0x20_PacketT(input);
                         
                                    // Only a CRC16 frame whose leading digit is 1 or more returns
                                    // at once; channel 0 and checksum failures go on to wait for a
                                    // trailing channel digit.
                                    if (packet.Channel > 0)
                                    {
                                        Console.WriteLine("КОНЦА пакета поймали)_179 " + str);
                                        return packet;

                                    }
                    
                                    // Waits up to 50 × 10 ms, about half a second, for one byte
                                    // after the CR. A digit '1'..'8' becomes the channel, unless
                                    // the checksum failed (-1 stays); any other byte is kept as
                                    // the start of the next frame.
                                    int n = 50;
                                    do {
                                        if (serialPort.BytesToRead > 0) {

                                            int supPacket = (byte)serialPort.ReadByte();

                                            if (57 > supPacket && supPacket > 48)
                                                packet = new Packet(packet.Data, packet.Channel < 0 ? packet.Channel : supPacket & 15);
                                            else
                                            {
                                                received.Push((byte)supPacket);
                                            }

                                          n = 0;
                                        } else {
                                            Thread.Sleep(10);
                                            n--;
                                        }
                                    }
                                    while(n > 0);
                                return packet;
                                }
                                break;
                            }
                            list.Push(x);
                        }
                        // No space came before this CR, so all pending bytes are discarded.
                        received.Clear();
                        break;
                    default:
                        received.Push((byte)c);
                        break;
                }
            }
             // Reached only when the port closes mid-frame; the message carries the hex trace and
             // the count of pending bytes.
             var unfinishedCount = received.Count.ToString();
            Custom.WriteLog("Logg.txt", "\n\rInvalidOperationException (КОНЦА пакета не поймали) " + str + unfinishedCount); 
            Console.WriteLine("InvalidOperationException (КОНЦА пакета не поймали_315) " + str + unfinishedCount);
            throw new InvalidOperationException("КОНЦА пакета не поймали_317 " + str + unfinishedCount);
        }

        /// <summary>
        /// Skips bytes, starting with any lookahead in previous, until a space begins a text frame
        /// or 0xAA followed by 0x55 begins a binary one; after 0xAA any other byte is consumed and
        /// skipping goes on.
        /// </summary>
        private Packet ReadPacketByStartByte() {
            var stack = new Stack<int>();
            var str = "";
            while(serialPort.BytesToRead > 0) {
                int c = previous > 0 ? previous : serialPort.ReadByte();
                previous = 0;
                switch(c) {
                    case 32: // ' '
                        return Read_0x20_0x0D_Packet();
                    case 170:  // FLASH
                        if(serialPort.ReadByte() == 85) {
                            return Read_FLA_Packet();
                        }
                        break;
                }
            }
            while(stack.Count > 0) {
                str += stack.Pop().ToString("X2") + ", ";
            }
            throw new InvalidOperationException("The start of packet was not received" + str);
        }

        /// <summary>
        /// Same framing and channel-digit wait as ReadPacketT, but with receivedByReadPacket as its
        /// pending stack and no trace or log output.
        /// </summary>
        private Packet ReadPacket() {
            var list = new Stack<byte>();
            var str = "";
            while (serialPort.IsOpen)
            {
                
                int c = serialPort.ReadByte();
                switch (c) {
                    case 13:
                        list.Clear();
                        list.Push((byte)c);
                        while(receivedByReadPacket.Count > 0) {
                            byte x = receivedByReadPacket.Pop();
                            if (x == 32) //  ' '
                            {
                                if(list.Count > 3) {
                                    var input = list.ToArray();
                                    var packet = Read_0x0D_0x20_PacketT(input);
                                    if (packet.Channel > 0)
                                    {
                                        return packet;

                                    }
                            
                                    int n = 50;
                                    do {
                                        if (serialPort.BytesToRead > 0) {

                                            int supPacket = (byte)serialPort.ReadByte();
                                            if (57 > supPacket && supPacket > 48)
                                                packet = new Packet(packet.Data, packet.Channel < 0 ? packet.Channel : supPacket & 15);
                                            else
                                                receivedByReadPacket.Push((byte)supPacket);
                                          n = 0;
                                        } else {
                                            Thread.Sleep(10);
                                            n--;
                                        }
                                    }
                                    while(n > 0);
                                    return packet;
                                }
                                break;
                            }
                            list.Push(x);
                        }
                        receivedByReadPacket.Clear();
                        break;
                    default:
                        receivedByReadPacket.Push((byte)c);
                        break;
                }
            }


            var unfinishedCount = receivedByReadPacket.Count.ToString();
            throw new InvalidOperationException("КОНЦА пакета не поймали " + str + unfinishedCount);
        }

        /// <summary>
        /// Expects the bytes after the space, CR included. It first tries a CRC8 stored as two
        /// characters before the CR, giving channel 0, then four hex CRC16 digits with the first
        /// byte as channel, and otherwise returns the bytes before the last two characters with
        /// channel -1.
        /// </summary>
        private Packet Read_0x0D_0x20_PacketT(byte[] frame) {
            try {
                int msgLength = frame.Length;
                // For frame A B E J CR, length 5, this reads 'E' & 15 = 5 and 'J' & 15 = 10,
                // giving 0x5A to compare with CRC08 of A B.
                int receivedChecksum = (((frame[msgLength - 3] & 15) << 4) + (frame[msgLength - 2] & 15));
                int calculatedChecksum = Custom.CRC08(frame, msgLength - 3);
                if (receivedChecksum == calculatedChecksum)
                {
                    byte[] Ms = new byte[msgLength - 3];
                    Array.Copy(frame, Ms, msgLength - 3);
                    return new Packet(Ms, 0);
                }
                // For frame 3 A B h h h h CR, length 8, the digits at indexes 3..6 form the value,
                // CRC16 covers 3 A B, the channel is 3 and the payload is A B, 8 - 6 = 2 bytes.
                int receivedChecksum16 = ((GetDigit(frame[msgLength - 5]) << 12) + (GetDigit(frame[msgLength - 4]) << 8) + (GetDigit(frame[msgLength - 3]) << 4) + GetDigit(frame[msgLength - 2]));
                int calculatedChecksum16 = Custom.CRC16(frame, msgLength - 5);
                if (receivedChecksum16 == calculatedChecksum16)
                {
                    int channel = GetDigit(frame[0]);
                  byte[] Ms1 = new byte[msgLength - 6];
                    Array.Copy(frame, 1, Ms1, 0, msgLength - 6);
                    return new Packet(Ms1, channel);
                }
                byte[] Ms2 = new byte[msgLength - 3];
                Array.Copy(frame, Ms2, msgLength - 3);
                return new Packet(Ms2, -1);
            } catch(Exception) {
                return new Packet(new byte[]{0, 0, 0}, -1);
            }
        }

        /// <summary>
        /// CRC8-only variant: a match gives channel 1, a mismatch channel -1, both keeping the
        /// bytes before the checksum characters.
        /// </summary>
        private Packet Read_0x0D_0x20_Packet(byte[] frame) {
            try {
                int msgLength = frame.Length;
                int receivedChecksum = (((frame[msgLength - 3] & 15) << 4) + (frame[msgLength - 2] & 15));
                int calculatedChecksum = Custom.CRC08(frame, msgLength - 3);
                if (receivedChecksum == calculatedChecksum) {
                    var data = new byte[msgLength - 3];
                    Array.Copy(frame, data, msgLength - 3);
                    return new Packet(data, 1);
                }
                var data1 = new byte[msgLength - 3];
                Array.Copy(frame, data1, msgLength - 3);
                return new Packet(data1, -1);
            } catch(Exception) {
                return new Packet(new byte[]{0, 0, 0}, -1);
            }
        }

        /// <summary>
        /// Called after the leading space has been consumed; fills buffer until CR. A CRC08 match,
        /// or a CRC08Wrong match when the first byte is '3' or '0', waits about half a second for a
        /// channel digit; otherwise a four-digit CRC16 is tried with the first byte as channel.
        /// </summary>
        private Packet Read_0x20_0x0D_Packet() {
            int countdown = 50;
            for(int i = 0; i < buffer.Length; i++) {
                int b = serialPort.ReadByte();
                if(b == 13) {
                    int end = i - 2;
                    int checksum = ((buffer[i - 2] & 15) << 4) + (buffer[i - 1] & 15);
                    // && binds tighter than ||, so the '3' or '0' condition applies only to the
                    // CRC08Wrong test.
                    if(checksum == Custom.CRC08(buffer, end) || checksum == Custom.CRC08Wrong(buffer, 0, end) && (buffer[0] == 51 || buffer[0] == 48)) {
                        var channel = 0;
                        do {
                            if(serialPort.BytesToRead > 0) {
                                b = serialPort.ReadByte();
                                // A digit '1'..'8' sets the channel; any other byte is left in
                                // previous for ReadPacketByStartByte.
                                if(57 > b && b > 48) channel = b & 15; else
                                    previous = b;
                                countdown = 0;
                            } else {
                                Thread.Sleep(10);
                                countdown--;
                            }
                        }while(countdown > 0);
                        var data = new byte[end];
                        Array.Copy(buffer, data, end);
                        return new Packet(data, channel);
                    }
                    // The CRC16 form needs more than four bytes before the CR: one channel digit
                    // and four checksum digits.
                    if(i > 4) {
                        checksum = ((GetDigit(buffer[i - 4]) << 12) + (GetDigit(buffer[i - 3]) << 8) + (GetDigit(buffer[i - 2]) << 4) + GetDigit(buffer[i - 1]));
                        end = i - 4;
                        if(checksum == Custom.CRC16(buffer, end)) {
                            var channel = GetDigit(buffer[0]);
                            var data = new byte[end - 1];
                            Array.Copy(buffer, 1, data, 0, data.Length);
                            return new Packet(data, channel);
                        }
                    }
                    // Neither checksum matched, so the frame is dropped with an exception instead
                    // of a -1 packet.
                    throw new InvalidOperationException("CRC Error");

                } else {
                    // A space inside a frame restarts reading at the top of buffer, so only the
                    // bytes after the last space count.
                    if(b == 32) {
                        return Read_0x20_0x0D_Packet();
                    }
                    buffer[i] = (byte)b;
                }
            }
            throw new InvalidOperationException("The end of packet was not received");
        }

        /// <summary>
        /// Maps '0'..'9' to 0..9 and letters of either case to 10..35, so 'F' and 'f' both give 15;
        /// anything else throws.
        /// </summary>
        private static int GetDigit(byte character) {
            if(character >= 48 && character <= 57) return character & 15; else
                if(character >= 65 && character <= 90) return character - 55; else
                    if(character >= 97 && character <= 122) return character - 87;
            throw new ArithmeticException("There is no way to convert the character to a digit");
        }

        /// <summary>
        /// Binary frame after 0xAA 0x55: a little-endian length that counts the two length bytes
        /// and the set byte, the rest of the frame, then a big-endian CRC16 over the whole buffer.
        /// With lo 0x0A and hi 0x00 the length is 10, and seven bytes follow the header.
        /// </summary>
        private Packet Read_FLA_Packet() {
            byte lo_b = (byte)serialPort.ReadByte();
            byte hi_b = (byte)serialPort.ReadByte();
            byte set = (byte)serialPort.ReadByte();
            int length = lo_b + (hi_b << 8);
            var buffer = new byte[length];
            buffer[0] = lo_b;
            buffer[1] = hi_b;
            buffer[2] = set;
            int offset = 3;
            // Read may return fewer bytes than asked for, so it loops until the buffer is full.
            while(offset < buffer.Length)
                offset += serialPort.Read(buffer, offset, (buffer.Length - offset));
            int high = serialPort.ReadByte() << 8;
            int low = serialPort.ReadByte();
            int checksum = high | low;
            if(checksum == Custom.CRC16(buffer)) {
                Custom.Truncate(ref buffer, 3);
                // The set byte is handed on as the packet's channel.
                return new Packet(buffer, set);
            }
            throw new InvalidOperationException("CRC Error");
        }

        /// <summary>
        /// Writes data as given, with no framing, checksum or stop-bit change.
        /// </summary>
        public override void WriteBytes(byte[] data) {
            if(data == null) throw new ArgumentNullException();
            serialPort.Write(data, 0, data.Length);
        }
        /// <summary>
        /// The channel is not used; the bytes go out as given.
        /// </summary>
        internal override void WriteBytes(byte[] data, int channel) {
            if (data == null) throw new ArgumentNullException();
            serialPort.Write(data, 0, data.Length);
        }

        /// <summary>
        /// Frames data as 0x55, space, data, two checksum characters and CR. Each CRC8 nibble is
        /// added to '@', so a checksum of 0x5A becomes 'E' and 'J'.
        /// </summary>
        public override void IWrite(byte[] data) {
            if(data == null) throw new ArgumentNullException();
            var _data = (byte[])data.Clone();
            var checksum = Custom.CRC08(_data);
            Array.Resize(ref _data, _data.Length + 2);
            _data[_data.Length - 2] = (byte)(((checksum & 240) >> 4) + '@');
            _data[_data.Length - 1] = (byte)((checksum & 15) + '@');
            _data = Custom.Concat(new byte[]{85, 32}, _data, new byte[]{13});
            // Two stop bits are set here and stay set for later writes.
            serialPort.StopBits = System.IO.Ports.StopBits.Two;
            serialPort.Write(_data, 0, _data.Length);   
        }

        public override void Write(byte[] data) {
            if(data == null) {
                throw new ArgumentNullException();
            }
            // Channel 0 means no trailing digit at 1200 baud and the hex digit 0 at other rates.
            Write(data, 0);
        }
        /// <summary>
        /// At 1200 baud the frame is space, data, two CRC8 characters and CR, then for a channel
        /// above 0 the digit '0' + channel after the CR, which the readers' trailing-digit wait
        /// picks up. At other rates it is space, channel hex digit, data, four uppercase hex CRC16
        /// digits and CR, so channel 3 with data AB gives " 3AB", four digits and CR.
        /// </summary>
        internal override void Write(byte[] data, int channel)
        {
            if(data == null) throw new ArgumentNullException();

            var container = (byte[])data.Clone();
            if (serialPort.BaudRate == 1200)
            {
                var checksum = Custom.CRC08(container);
                Array.Resize(ref container, container.Length + 2);
                container[container.Length - 2] = (byte)(((checksum & 240) >> 4) + '@');
                container[container.Length - 1] = (byte)((checksum & 15) + '@');
                container = Custom.Concat(new byte[]{32}, container, new byte[]{13});
                if(channel > 0) {
                    container = Custom.Concat(container, new byte[]{(byte)('0' + channel)});
                }
            } else {
                // The channel, 0 for the hub itself, is written as one hex digit, which the
                // receiving side always reads, and is part of the CRC16 input.
                container = Custom.Concat(Encoding.Default.GetBytes(channel.ToString("X1")), container);
                var checksum = Custom.CRC16(container);
                container = Custom.Concat(container, Encoding.Default.GetBytes(checksum.ToString("X4")));
                container = Custom.Concat(new byte[]{32}, container, new byte[]{13});
            }
            serialPort.StopBits = System.IO.Ports.StopBits.Two;
            serialPort.Write(container, 0, container.Length);
        }

        public override string ToString() {
            // Shows the port name without COM after a label, so COM3 appears as 3.
            return string.Format("Порт: {0}", serialPort.PortName.Replace("COM", ""));
        }

        /// <summary>
        /// Same value as PortName.
        /// </summary>
        public override string Name {
            get {
                return serialPort.PortName;
            }
        }

    }
}
