using System.Text;

namespace TFTPClient
{
	/// <summary>
	/// Reads the fields of received TFTP packets.
	/// </summary>
	public class PacketReader
	{
		public OpCodes ReadOpCode(byte[] packet)
		{
			return (OpCodes)(packet[0] * 256 + packet[1]);
		}

		/// <summary>
		/// The tsize option among the name/value pairs of an OACK, -1 when the server gave none.
		/// </summary>
		public long ReadTransferSize(byte[] packet)
		{
			string[] parts = ReadText(packet, 2).Split('\0');
			for (int i = 0; i + 1 < parts.Length; i += 2)
			{
				long size;
				if (parts[i].ToLower() == "tsize" && long.TryParse(parts[i + 1], out size))
					return size;
			}
			return -1;
		}

		public ErrorPacket ReadError(byte[] packet)
		{
			string message = ReadText(packet, 4);
			int end = message.IndexOf('\0');
			return new ErrorPacket((short)(packet[2] * 256 + packet[3]), end < 0 ? message : message.Substring(0, end));
		}

		/// <summary>
		/// True when both packets carry the same block number.
		/// </summary>
		public bool CompareBlocks(byte[] sent, byte[] received)
		{
			return sent[2] == received[2] && sent[3] == received[3];
		}

		private static string ReadText(byte[] packet, int start)
		{
			int length = packet.Length;
			// The buffer is larger than the packet: the text ends at the first double zero.
			for (int i = start; i + 1 < packet.Length; i++)
			{
				if (packet[i] == 0 && packet[i + 1] == 0)
				{
					length = i + 1;
					break;
				}
			}
			return Encoding.ASCII.GetString(packet, start, length - start);
		}
	}
}
