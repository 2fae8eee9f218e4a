using System;
using System.Collections.Generic;
using System.Text;

namespace TFTPClient
{
	/// <summary>
	/// Builds TFTP packets (RFC 1350) with the blksize, tsize and timeout options (RFC 2347-2349).
	/// </summary>
	public class PacketBuilder
	{
		/// <summary>
		/// RRQ or WRQ: opcode, file name, mode, then each option as name and value, all text
		/// parts ending in a zero byte.
		/// </summary>
		public byte[] Request(OpCodes opCode, string remoteFile, Modes mode, int blockSize, long transferSize, int timeout)
		{
			List<byte> packet = new List<byte> { 0, (byte)opCode };
			AddText(packet, remoteFile);
			AddText(packet, mode == Modes.OCTET ? "octet" : "netascii");
			AddText(packet, "blksize");
			AddText(packet, blockSize.ToString());
			AddText(packet, "tsize");
			AddText(packet, transferSize.ToString());
			AddText(packet, "timeout");
			AddText(packet, timeout.ToString());
			return packet.ToArray();
		}

		public byte[] Ack(int blockHigh, int blockLow)
		{
			return new byte[] { 0, (byte)OpCodes.ACK, (byte)blockHigh, (byte)blockLow };
		}

		public byte[] Data(byte[] data, int blockHigh, int blockLow)
		{
			byte[] packet = new byte[data.Length + 4];
			packet[1] = (byte)OpCodes.DATA;
			packet[2] = (byte)blockHigh;
			packet[3] = (byte)blockLow;
			Array.Copy(data, 0, packet, 4, data.Length);
			return packet;
		}

		/// <summary>
		/// The block after the one an ACK acknowledges, as its high and low byte; after 65535
		/// it rolls over to 0.
		/// </summary>
		public int[] IncrementBlock(byte[] ack, int[] block)
		{
			int next = (ack[2] * 256 + ack[3] + 1) % 65536;
			block[0] = next / 256;
			block[1] = next % 256;
			return block;
		}

		private static void AddText(List<byte> packet, string text)
		{
			packet.AddRange(Encoding.ASCII.GetBytes(text));
			packet.Add(0);
		}
	}
}
