/*
 * Transfers whole files to and from a TFTP server over UDP. Get sends a read request, collects
 * DATA blocks in order in memory, acknowledges each one, stops at the first short block, and only
 * then writes the local file. Put reads the whole local file and sends the write request and then
 * each block through _sendUntilAcknowledged, which sends a packet again when its receive times
 * out. Every received packet passes through _checkError, so a server ERROR ends either transfer
 * with an exception. The endpoint of each reply is kept in peer, and later packets go to that
 * endpoint rather than to _server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.Tftp
{
    /// <summary>
    /// TFTP client (RFC 1350, with the blksize option of RFC 2348 when the block size is not 512).
    /// An ERROR packet from the server throws a <see cref="TFTPException"/> with its code and
    /// message.
    /// </summary>
    public class TFTPClient
    {
        /// <summary>
        /// Selects the mode text in the request: Octet sends "octet" and any other value sends
        /// "netascii".
        /// </summary>
        public enum Modes { NetAscii, Octet }

        /// <summary>
        /// Opcodes are two-byte big-endian values in the packets; each fits in the low byte, so
        /// only byte 1 is set.
        /// </summary>
        private const int OpRead = 1, OpWrite = 2, OpData = 3, OpAck = 4, OpError = 5, OpOptionAck = 6;
        private const int DefaultBlockSize = 512;
        private const int DefaultTimeoutSeconds = 10;
        /// <summary>
        /// Number of sends of one packet in _sendUntilAcknowledged before its timeout exception is
        /// passed on.
        /// </summary>
        private const int Retries = 3;

        /// <summary>
        /// The request of each transfer goes here; the server may answer from another port, which
        /// is then kept in peer.
        /// </summary>
        private readonly IPEndPoint _server;

        public TFTPClient(string host, int port)
        {
            IPAddress address;
            // A literal address is used as given; otherwise the first DNS result is used, and its
            // address family also sets the socket's family in _openSocket.
            if (!IPAddress.TryParse(host, out address))
                address = Dns.GetHostAddresses(host)[0];
            _server = new IPEndPoint(address, port);
        }

        /// <summary>
        /// Reads the remote file into the local file; the local file is written only when the
        /// whole file arrived.
        /// </summary>
        public void Get(string remoteFile, string localFile, Modes mode)
        {
            // ReceiveFrom waits at most 10 s; a timeout throws SocketException out of Get before
            // the local file is written.
            using (Socket socket = _openSocket(DefaultTimeoutSeconds))
            using (MemoryStream content = new MemoryStream())
            {
                EndPoint peer = _server;
                byte[] request = _request(OpRead, remoteFile, mode, DefaultBlockSize);
                // A 4-byte header (opcode, block) plus up to 512 data bytes.
                byte[] buffer = new byte[DefaultBlockSize + 4];
                int expected = 1;
                socket.SendTo(request, _server);
                while (true)
                {
                    int length = socket.ReceiveFrom(buffer, ref peer);
                    int op = _checkError(buffer, length);
                    // The expected value is compared in 16 bits because the block field wraps:
                    // after 65535, expected 65536 matches block 0. Other opcodes and blocks out of
                    // order are skipped without an ACK.
                    if (op != OpData || _block(buffer) != (expected & 0xFFFF))
                        continue;
                    content.Write(buffer, 4, length - 4);
                    socket.SendTo(_ack(expected), peer);
                    // A packet shorter than 516 bytes is the last one. A 1024-byte file comes as
                    // two full blocks and a third with 0 data bytes.
                    if (length < DefaultBlockSize + 4)
                        break;
                    expected++;
                }
                // Nothing is written to disk until the last block has arrived.
                File.WriteAllBytes(localFile, content.ToArray());
            }
        }

        /// <summary>
        /// Writes the local file to the remote name; each block is sent again when its ACK does
        /// not come within the timeout (seconds).
        /// </summary>
        public void Put(string remoteFile, string localFile, Modes mode, int timeout, int blockSize)
        {
            byte[] data = File.ReadAllBytes(localFile);
            using (Socket socket = _openSocket(timeout))
            {
                EndPoint peer = _server;
                byte[] buffer = new byte[blockSize + 4];
                // The first packet is the write request; _request adds a blksize option when
                // blockSize is not 512.
                byte[] packet = _request(OpWrite, remoteFile, mode, blockSize);
                int block = 0;
                // The request is acknowledged by ACK 0 or, with options, by an OACK.
                int blocks = data.Length / blockSize + 1;
                while (block <= blocks)
                {
                    _sendUntilAcknowledged(socket, packet, block, buffer, ref peer);
                    block++;
                    // Stops after the last block's ACK, so no packet is built past the data.
                    if (block > blocks)
                        break;
                    // Block n holds the bytes from (n - 1) * blockSize.
                    int offset = (block - 1) * blockSize;
                    int count = Math.Min(blockSize, data.Length - offset);
                    packet = new byte[count + 4];
                    packet[1] = OpData;
                    packet[2] = (byte)((block >> 8) & 0xFF);
                    packet[3] = (byte)(block & 0xFF);
                    Array.Copy(data, offset, packet, 4, count);
                }
            }
        }

        /// <summary>
        /// Sends the packet and then reads replies until the matching ACK arrives, or an OACK when
        /// the packet is the request. Any other reply is ignored and the wait goes on. A
        /// SocketException, such as a receive timeout, causes a resend, and the third one is
        /// rethrown. Each ReceiveFrom updates peer, so data blocks go to the port the server
        /// answered from.
        /// </summary>
        private void _sendUntilAcknowledged(Socket socket, byte[] packet, int block, byte[] buffer, ref EndPoint peer)
        {
            for (int attempt = 1; ; attempt++)
            {
                // Block 0 is the request, which must go to the server's listening endpoint.
                socket.SendTo(packet, block == 0 ? _server : peer);
                try
                {
                    while (true)
                    {
                        int length = socket.ReceiveFrom(buffer, ref peer);
                        int op = _checkError(buffer, length);
                        // An OACK counts only as the answer to the request; it is never taken as
                        // an ACK for a data block.
                        if ((op == OpAck && _block(buffer) == (block & 0xFFFF)) || (op == OpOptionAck && block == 0))
                            return;
                    }
                }
                catch (SocketException)
                {
                    if (attempt == Retries)
                        throw;
                }
            }
        }

        private Socket _openSocket(int timeoutSeconds)
        {
            // The socket is not bound; the first SendTo binds it to a local port, and replies come
            // back to that port.
            Socket socket = new Socket(_server.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
            socket.ReceiveTimeout = timeoutSeconds * 1000;
            return socket;
        }

        /// <summary>
        /// Layout is 0, opcode, then each text part in ASCII followed by a zero byte. For "a.bin",
        /// Octet and 1024 it is 00 02 "a.bin" 00 "octet" 00 "blksize" 00 "1024" 00.
        /// </summary>
        private static byte[] _request(int op, string fileName, Modes mode, int blockSize)
        {
            List<byte> packet = new List<byte> { 0, (byte)op };
            List<string> parts = new List<string> { fileName, mode == Modes.Octet ? "octet" : "netascii" };
            if (blockSize != DefaultBlockSize)
                parts.AddRange(new[] { "blksize", blockSize.ToString() });
            foreach (string part in parts)
            {
                packet.AddRange(Encoding.ASCII.GetBytes(part));
                packet.Add(0);
            }
            return packet.ToArray();
        }

        private static byte[] _ack(int block)
        {
            return new byte[] { 0, OpAck, (byte)((block >> 8) & 0xFF), (byte)(block & 0xFF) };
        }

        private static int _block(byte[] packet)
        {
            // Big-endian block number in bytes 2 and 3: 0x01 and 0x02 give 258.
            return packet[2] * 256 + packet[3];
        }

        /// <summary>Returns the opcode; an ERROR packet throws its code and message.</summary>
        private static int _checkError(byte[] packet, int length)
        {
            int op = packet[0] * 256 + packet[1];
            if (op == OpError)
                throw new TFTPException(_block(packet), Encoding.ASCII.GetString(packet, 4, Math.Max(0, length - 5)));
            return op;
        }
    }
}
