namespace CYVENIA.Communication
{
    /// <summary>
    /// Provides methods to use when connect to instruments by tcp connection.
    /// </summary>
    public sealed class TCPClient : Hub, ILink
    {
        private System.Net.Sockets.Socket clientSocket;
        private System.Net.IPAddress ipAddress;
        private int port;
        private System.IAsyncResult result;

        /// <summary>
        /// Bounds the largest frame: length + 4 must not exceed 8192 bytes.
        /// </summary>
        private byte[] buffer = new byte[8192];

        /// <summary>
        /// Initializes a new instance of the <see cref="TCPClient"/> class.
        /// </summary>
        /// <param name="ipAddress">The ip address of server.</param>
        /// <param name="port">The port number of server.</param>
        public TCPClient(System.Net.IPAddress ipAddress, int port)
        {
            if (ipAddress == null) throw new System.ArgumentNullException("IP Address");
            if (port < 1 || port > 65535) throw new System.ArgumentOutOfRangeException("Port");

            this.port = port;
            this.ipAddress = ipAddress;
            clientSocket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork,
                                                         System.Net.Sockets.SocketType.Stream,
                                                         System.Net.Sockets.ProtocolType.Tcp);
        }

        /// <summary>
        /// Closes the tcp connection.
        /// </summary>
        protected override void DisposeManagedResources()
        {
            // Shutdown is called only while connected, because Shutdown on an unconnected socket
            // throws.
            if (clientSocket.Connected)
            {
                clientSocket.Shutdown(System.Net.Sockets.SocketShutdown.Both);
            }
            clientSocket.Close();
        }

        public override void Open()
        {
            clientSocket.BeginConnect(ipAddress, port, ConnectCallback, null);
        }

        public override void Close()
        {
            // Disconnect(true) allows the socket to be reused, so Open can connect again. Both are
            // called only while connected, because they throw on an unconnected socket. Stopping
            // the timer prevents timeout events after closing.
            if (clientSocket.Connected)
            {
                clientSocket.Shutdown(System.Net.Sockets.SocketShutdown.Both);
                clientSocket.Disconnect(true);
            }
            StopTimer();
        }

        /// <summary>
        /// Completes the connection to the server and starts receiving.
        /// </summary>
        /// <param name="rs">Async result.</param>
        public void ConnectCallback(System.IAsyncResult rs)
        {
            try
            {
                clientSocket.EndConnect(rs);
                // The timeout countdown starts only once the connection succeeds.
                ResetTimer();
                // The first read asks for 5 bytes: two start bytes, two length bytes and the
                // channel byte.
                result = clientSocket.BeginReceive(buffer, 0, 5, System.Net.Sockets.SocketFlags.None, ReceiveCallback, null);
            }
            catch (System.Net.Sockets.SocketException ex)
            {
                // Socket errors reach subscribers as an event carrying the exception.
                // ObjectDisposedException after disposal is ignored.
                OnPacketReceived(ex);
            }
            catch (System.ObjectDisposedException) {}
        }

        private void ReceiveCallback(System.IAsyncResult rs)
        {
            try
            {
                int received = clientSocket.EndReceive(rs);
                // Zero bytes means the peer closed the connection, so no further receive is
                // posted.
                if (received > 0)
                {
                    try
                    {
                        // A header that came in parts is completed before it is read.
                        Receive(received, 5 - received);
                        Packet packet = ReadPacket();
                        OnPacketReceived(packet);
                    }
                    catch (System.InvalidOperationException ex)
                    {
                        // A bad frame reaches subscribers as an exception, and receiving goes on.
                        OnPacketReceived(ex);
                    }

                    if (clientSocket.Connected)
                    {
                        result = clientSocket.BeginReceive(buffer, 0, 5, System.Net.Sockets.SocketFlags.None, ReceiveCallback, null);
                    }
                }
            }
            catch (System.Net.Sockets.SocketException ex)
            {
                OnPacketReceived(ex);
            }
            catch (System.ObjectDisposedException) {}
        }

        private Packet ReadPacket()
        {
            // A frame must begin with the bytes 170, 85.
            if (buffer[0] == 170 && buffer[1] == 85)
            {
                // Little-endian length, e.g. bytes 0x0C, 0x00 give 12. The whole frame is length +
                // 4 bytes.
                int length = buffer[2] + (buffer[3] << 8);
                if (length < 8 || length + 2 + 2 > buffer.Length)
                {
                    throw new System.InvalidOperationException("Invalid packet length");
                }
                // Reads the rest after the first 5 bytes. For length 12 it reads 11 more, filling
                // bytes 0 to 15.
                Receive(5, length + 2 + 2 - 5);
                // Parsing continues from index 2, where the length field sits.
                return ReadPacket(2);
            }
            throw new System.InvalidOperationException("The start of packet character was not received");
        }

        /// <summary>
        /// Fills count bytes of the buffer from offset, in as many segments as they come. A socket
        /// error throws SocketException; a peer that closes before the end, a bad frame.
        /// </summary>
        private void Receive(int offset, int count)
        {
            while (count > 0)
            {
                int n = clientSocket.Receive(buffer, offset, count, System.Net.Sockets.SocketFlags.None);
                if (n == 0) throw new System.InvalidOperationException("The end of packet was not received");
                offset += n;
                count -= n;
            }
        }

        private Packet ReadPacket(int index)
        {
            int length = buffer[index] + (buffer[index + 1] << 8);
            // Length counts from the length field itself, and the checksum occupies the two bytes
            // that follow it.
            if (length < 8 || index + length + 1 >= buffer.Length)
            {
                throw new System.InvalidOperationException("Invalid packet length");
            }
            // The checksum is stored high byte first, unlike the length. With index 2 and length
            // 12 it sits in bytes 14 and 15.
            int high = buffer[index + length] << 8;
            int low = buffer[index + length + 1];
            int sum = high | low;
            // The checksum is compared with Custom.CRC16 over length bytes starting at index.
            if (sum == Custom.CRC16(buffer, index, length))
            {
                // The channel byte follows the length field. Data starts after it and is length -
                // 8 bytes, e.g. 4 bytes at 5 to 8 for length 12.
                int channel = buffer[index + 2];
                byte[] data = new byte[length - 8];
                System.Array.Copy(buffer, index + 3, data, 0, data.Length);
                return new Packet(data, channel);
            }
            throw new System.InvalidOperationException("CRC Error");
        }

        public override bool IsOpen
        {
            get { return clientSocket.Connected; }
        }

        public override void WriteBytes(byte[] data)
        {
            if (data == null) throw new System.ArgumentNullException();
            clientSocket.Send(data);
        }

        internal override void WriteBytes(byte[] data, int channel)
        {
            WriteBytes(data);
        }

        public override void Write(byte[] data)
        {
            Write(data, 0);
        }

        public override void IWrite(byte[] data)
        {
            Write(data, 0);
        }

        /// <summary>
        /// The frame that ReadPacket parses: 0xAA 0x55, the length (little-endian, from the length
        /// field to the checksum), the channel, the data, five reserved bytes and the CRC16 (high
        /// byte first) of the length field through the reserved bytes.
        /// </summary>
        internal override void Write(byte[] data, int channel)
        {
            if (data == null) throw new System.ArgumentNullException();
            int length = data.Length + 8;
            var frame = Custom.Concat(new byte[] { 170, 85, (byte)length, (byte)(length >> 8), (byte)channel }, data, new byte[5]);
            int crc = Custom.CRC16(frame, 2, length);
            clientSocket.Send(Custom.Concat(frame, new byte[] { (byte)(crc >> 8), (byte)crc }));
        }

        public override string ToString()
        {
            return string.Format("{0}:{1}", ipAddress, port);
        }

        public override string Name
        {
            get { return ipAddress.ToString(); }
        }
    }
}
