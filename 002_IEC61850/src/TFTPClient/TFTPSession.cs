using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace TFTPClient
{
	/// <summary>
	/// Code and message taken from an ERROR packet; Put reports failure when one is received.
	/// </summary>
	public class ErrorPacket
	{
		private short _code;
		private string _message;
		public short Code { get { return _code; } set { _code = value; } }
		public string Message { get { return _message; } set { _message = value; } }
		public ErrorPacket(short Code, string Message)
		{
			this.Code = Code;
			this.Message = Message;
		}
	}

	/// <summary>
	/// TFTP client that sends read and write requests to port 69 and carries on with the port the
	/// server answers from.
	/// </summary>
	public class TFTPSession
	{
		#region Fields

		private PacketReader _packetReader = new PacketReader();
		private PacketBuilder _packetBuilder = new PacketBuilder();

		#endregion

		#region Constructor

		public TFTPSession()
		{
			// Defaults are octet mode, 512-byte blocks and a timeout given in seconds, multiplied
			// by 1000 for the socket.
			Mode = Modes.OCTET;
			BlockSize = 512;
			Timeout = 30;//default 30 seconds
		}

		#endregion

		#region Public Properties
		public int BlockSize { get; set; }
		/// <summary>
		/// In seconds, not milliseconds.
		/// </summary>
		public int Timeout { get; set; }
		public string Host { get; set; }
		public Modes Mode { get; set; }
		#endregion

		#region Public API
		public bool Get(string LocalFile, string RemoteFile, string Host, Modes Mode, int BlockSize, int Timeout)
		{
			int receivedLen;
			// A DATA packet is a 4-byte header plus up to BlockSize payload bytes; with 512 a full
			// packet is 516 bytes, and any shorter packet, such as 304, ends the file.
			int buffer = BlockSize + 4;
			long bytesReceived = 0;

			using BinaryWriter BWriter = new BinaryWriter(File.Open(LocalFile, FileMode.Create));

			// resolve ip
			IPEndPoint remoteEP = new IPEndPoint(Dns.GetHostEntry(Host).AddressList[0], 69);
			// Starts as the request target; ReceiveFrom overwrites it with the address and port
			// the reply came from.
			EndPoint localEP = remoteEP;

			using Socket UDPSock = new Socket(remoteEP.AddressFamily, SocketType.Dgram, ProtocolType.Udp);


			// send RRQ request
			byte[] sendData = _packetBuilder.Request(OpCodes.RRQ, RemoteFile, Mode, BlockSize, 0, Timeout);
			byte[] recvData = new byte[BlockSize + 4];
			UDPSock.ReceiveTimeout = Timeout * 1000;//in milliseconds
			UDPSock.SendTo(sendData, remoteEP);

			//Get first packet
			receivedLen = UDPSock.ReceiveFrom(recvData, ref localEP);
			remoteEP.Port = ((IPEndPoint)localEP).Port; //Get new remote port. Server binds a new port to you for file transfer

			OpCodes op;
			ErrorPacket transferError = null;
			int lastBlock = 0;
			do //loop and get all packets
			{
				op = _packetReader.ReadOpCode(recvData);


				if (op == OpCodes.DATA) //There are data waiting
				{
					// A block sent again after a lost ACK is acknowledged again but not written.
					if (recvData[2] * 256 + recvData[3] == (lastBlock + 1) % 65536)
					{
						lastBlock = recvData[2] * 256 + recvData[3];
						bytesReceived = bytesReceived + (receivedLen - 4);

						for (int i = 4; i < receivedLen; i++)
							BWriter.Write(recvData[i]);
					}

					// The ACK echoes the block number in bytes 2 and 3 of the DATA packet just
					// received.
					sendData = _packetBuilder.Ack(recvData[2], recvData[3]);

					// The final ACK is sent here because the break skips the send at the bottom of
					// the loop.
					if (receivedLen < buffer) //Receiving last piece of file
					{
						UDPSock.SendTo(sendData, remoteEP);

						break;
					}
				}
				else if (op == OpCodes.OACK) //Options acknowledgment
				{
					_packetReader.ReadTransferSize(recvData); //Give packet with data to reader object
					// An OACK is answered with an ACK for block 0, after which the server begins
					// with block 1.
					sendData = _packetBuilder.Ack(0, 0);

				}
				else if (op == OpCodes.ERROR)
				{
					transferError = _packetReader.ReadError(recvData);
					break;
				}

				// Sends the ACK built above for DATA or OACK; an ERROR packet leaves the loop
				// without an answer.
				UDPSock.SendTo(sendData, remoteEP);
				receivedLen = UDPSock.ReceiveFrom(recvData, ref localEP);
				remoteEP.Port = ((IPEndPoint)localEP).Port; //Get new remote port. Server binds a new port to you for file transfer
			}
			while (true);


			BWriter.Close();
			UDPSock.Close();

			return transferError == null;
		}

		public async Task<bool> GetAsync(string LocalFile, string RemoteFile, IPAddress localAddress, IPAddress remoteAddress,
			Modes Mode, int BlockSize, int Timeout, IProgress<int> progress = null)
		{
			int buffer = BlockSize + 4;
			long bytesReceived = 0;
			BinaryWriter BWriter = new BinaryWriter(File.Open(LocalFile, FileMode.Create));

			Socket UDPSock = null;
			ErrorPacket transferError = null;
			try
			{
				IPEndPoint remoteEP = new IPEndPoint(remoteAddress, 69);
				// Only a holder for ReceiveFrom, which overwrites it with the sender's endpoint.
				EndPoint localEP = new IPEndPoint(localAddress, 0);

				UDPSock = new Socket(remoteEP.AddressFamily, SocketType.Dgram, ProtocolType.Udp);



				// send RRQ request
				byte[] sendData = _packetBuilder.Request(OpCodes.RRQ, RemoteFile, Mode, BlockSize, 0, Timeout);
				byte[] recvData = new byte[BlockSize + 4];
				UDPSock.ReceiveTimeout = Timeout * 1000;//in milliseconds
				UDPSock.SendTo(sendData, remoteEP);

				//Get first packet
				int receivedLen = UDPSock.ReceiveFrom(recvData, ref localEP);
				remoteEP.Port = ((IPEndPoint)localEP).Port; //Get new remote port. Server binds a new port to you for file transfer

				OpCodes op;
				int lastBlock = 0;
				// The file size the server gives in its OACK; 65536 when it gives none.
				long transferSize = 65536;
				do //loop and get all packets
				{
					op = _packetReader.ReadOpCode(recvData);


					if (op == OpCodes.DATA) //There are data waiting
					{
						// A block sent again after a lost ACK is acknowledged again but not written.
						if (recvData[2] * 256 + recvData[3] == (lastBlock + 1) % 65536)
						{
							lastBlock = recvData[2] * 256 + recvData[3];
							bytesReceived = bytesReceived + (receivedLen - 4);
							if (progress != null)
								progress.Report((int)(bytesReceived * 100 / transferSize));

							for (int i = 4; i < receivedLen; i++)
								BWriter.Write(recvData[i]);
						}
						sendData = _packetBuilder.Ack(recvData[2], recvData[3]);

						if (receivedLen < buffer) //Receiving last piece of file
						{
							await Task.Run(() => UDPSock.SendTo(sendData, remoteEP));
							break;
						}
					}
					else if (op == OpCodes.OACK) //Options acknowledgment
					{
						long size = _packetReader.ReadTransferSize(recvData);
						if (size > 0)
							transferSize = size;
						sendData = _packetBuilder.Ack(0, 0); //NULL ack for OACK
					}
					else if (op == OpCodes.ERROR)
					{
						transferError = _packetReader.ReadError(recvData);
						break;

					}

					await Task.Run(() => UDPSock.SendTo(sendData, remoteEP));
					receivedLen = UDPSock.ReceiveFrom(recvData, ref localEP);
					remoteEP.Port = ((IPEndPoint)localEP).Port; //Get new remote port. Server binds a new port to you for file transfer

				}
				while (true);
			}
			catch (Exception ex)
			{
				Console.WriteLine("Err:" + ex.Message);
				return false;
			}
			finally
			{
				BWriter.Close();
				UDPSock.Close();
			}

			return transferError == null;
		}

		/// <summary>
		/// Takes object so it can be passed where only an object is given; anything other than
		/// TransferOptions makes the cast throw. Mode, block size and timeout come from this
		/// session.
		/// </summary>
		public bool Get(object transferOptions)
		{
			TransferOptions t = (TransferOptions)transferOptions;
			return Get(t.LocalFilename, t.RemoteFilename, t.Host, this.Mode, this.BlockSize, Timeout);
		}
		/// <summary>
		/// The same name is used locally and on the server.
		/// </summary>
		public bool Get(string File)
		{
			return Get(File, File, Host, Mode, BlockSize, Timeout);
		}
		public bool Get(string File, string Host)
		{
			return Get(File, File, Host, Mode, BlockSize, Timeout);
		}
		public bool Get(string LocalFile, string RemoteFile, string Host)
		{
			return Get(LocalFile, RemoteFile, Host, Mode, BlockSize, Timeout);
		}
		public async Task<bool> GetAsync(string file, string remotefile, IPAddress localAddress, IPAddress remoteAddress, IProgress<int> progress = null)
		{
			return await GetAsync(file, remotefile, localAddress, remoteAddress, Mode, BlockSize, Timeout, progress);
		}

		public bool Put(string localFile, string remoteFile, IPAddress localAddress, IPAddress remoteAddress,
			Modes mode, int blockSize, int timeout)
		{
			int[] block = new int[2];
			int page = 0;
			long bytesSent = 0;
			int previousDataIndex = 0;

			BinaryReader BReader = new BinaryReader(File.Open(localFile, FileMode.Open, FileAccess.Read, FileShare.Read));

			EndPoint receiveFromEP = null;
			Socket udpSocket = null;

			try
			{
				IPEndPoint remoteEP = new IPEndPoint(remoteAddress, 69);
				udpSocket = new Socket(remoteEP.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
				// ReceiveFrom replaces this endpoint with the sender's, whose port is where the
				// server continues the transfer.
				receiveFromEP = remoteEP;

				IPEndPoint localEP = new IPEndPoint(localAddress, 0);
				// Binding to localAddress with port 0 makes packets leave from the chosen
				// interface on a port the system picks.
				udpSocket.Bind(localEP);

				FileInfo fileInfo = new FileInfo(localFile);
				long fileSize = fileInfo.Length;

				// send WRQ request
				byte[] sendData = _packetBuilder.Request(OpCodes.WRQ, remoteFile, mode, blockSize, fileSize, timeout);
				byte[] recvData = new byte[blockSize];
				udpSocket.ReceiveTimeout = timeout * 1000;//in milliseconds

				// At most two tries, two seconds apart; after that a SocketException with the
				// Winsock timed-out code 10060 is thrown and caught below, so Put returns false.
				int ntry = 1;
				while (true)
				{
					if (ntry <= 2)
					{
						try
						{
							Console.WriteLine($"{remoteAddress} TFTP connection try number {ntry}");
							udpSocket.SendTo(sendData, remoteEP);
							udpSocket.ReceiveFrom(recvData, ref receiveFromEP);
							break;
						}
						catch (SocketException)
						{
							ntry++;
							System.Threading.Thread.Sleep(2000);
							continue;
						}
					}
					else
					{
						throw new SocketException(10060);
					}
				}

				udpSocket.ReceiveTimeout = timeout * 1000;
				remoteEP.Port = ((IPEndPoint)receiveFromEP).Port; //Get new remote port. Server binds a new port to you for file transfer

				ErrorPacket transferError = null;

				do //loop and get all packets
				{
					OpCodes opCode = _packetReader.ReadOpCode(recvData);

					if (opCode == OpCodes.ACK)
					{
						block = _packetBuilder.IncrementBlock(recvData, block);
						// A block number of 0 after an ACK means the two bytes have rolled over,
						// so the page count moves up first.
						if (block[0] * 256 + block[1] == 0)
							page++;

						// page counts how often the 16-bit block number has wrapped, so index
						// keeps growing past 65535; for example page 1 with block bytes 0 and 5
						// gives 65536 + 5 = 65541.
						int index = page * 256 * 256 + block[0] * 256 + block[1];

						// Block n carries the file bytes from (n - 1) * blockSize, so with
						// 512-byte blocks block 3 starts at offset 1024.
						int pos = (index - 1) * blockSize;
						BReader.BaseStream.Seek(pos, SeekOrigin.Begin);
						sendData = BReader.ReadBytes(blockSize);
						// A repeated ACK makes the same block go out again; bytesSent only grows
						// for a block whose index is past the last one sent.
						if (index > previousDataIndex)
						{
							bytesSent += sendData.Length;
						}
						sendData = _packetBuilder.Data(sendData, block[0], block[1]);
						// A full packet of blockSize + 4 bytes means more data follows; a shorter
						// one is the last, and it alone is resent until its ACK arrives.
						if (sendData.Length >= blockSize + 4)
						{
							udpSocket.SendTo(sendData, remoteEP);
							previousDataIndex = block[0] * 256 + block[1];
							udpSocket.ReceiveFrom(recvData, ref receiveFromEP);

							remoteEP.Port = ((IPEndPoint)receiveFromEP).Port; //Get new remote port. Server binds a new port to you for file transfer
							continue;
						}
						//Last data packet to send
						do
						{
							// The transfer ends only when the reply carries the same block number
							// as this final packet, so a lost ACK leads to another send.
							udpSocket.SendTo(sendData, remoteEP);
							udpSocket.ReceiveFrom(recvData, ref receiveFromEP);

							remoteEP.Port = ((IPEndPoint)receiveFromEP).Port; //Get new remote port. Server binds a new port to you for file transfer
						}
						while (!_packetReader.CompareBlocks(sendData, recvData));
						break;
					}
					else if (opCode == OpCodes.OACK) //Options acknowledgment
					{
						// After an OACK to a write request the data starts at block 1, read from
						// the start of the file.
						sendData = BReader.ReadBytes(blockSize);
						sendData = _packetBuilder.Data(sendData, 0, 1);

						bytesSent += sendData.Length - 4;

						if (sendData.Length >= blockSize + 4)
						{
							udpSocket.SendTo(sendData, remoteEP);
							previousDataIndex = block[0] * 256 + block[1];
							udpSocket.ReceiveFrom(recvData, ref receiveFromEP);

							remoteEP.Port = ((IPEndPoint)receiveFromEP).Port; //Get new remote port. Server binds a new port to you for file transfer
							continue;
						}
						//Last data packet to send
						do
						{
							udpSocket.SendTo(sendData, remoteEP);
							udpSocket.ReceiveFrom(recvData, ref receiveFromEP);

							remoteEP.Port = ((IPEndPoint)receiveFromEP).Port; //Get new remote port. Server binds a new port to you for file transfer
						}
						while (!_packetReader.CompareBlocks(sendData, recvData));
						break;
					}
					else if (opCode == OpCodes.ERROR)
					{
						transferError = _packetReader.ReadError(recvData);
						break;
					}

					udpSocket.SendTo(sendData, remoteEP);
					previousDataIndex = block[0] * 256 + block[1];

					udpSocket.ReceiveFrom(recvData, ref receiveFromEP);
					remoteEP.Port = ((IPEndPoint)receiveFromEP).Port; //Get new remote port. Server binds a new port to you for file transfer

				} while (true);

				return (transferError == null);
			}
			catch (Exception ex)
			{
				Console.WriteLine("Err:" + ex.Message);
				return false;
			}
			finally
			{
				BReader.Close();
				udpSocket.Close();
			}

		}

		public async Task<bool> PutAsync(string localFile, string remoteFile, IPAddress localAddress, IPAddress remoteAddress,
			Modes mode, int blockSize, int timeout, IProgress<int> progress)
		{
			int[] block = new int[2];
			int page = 0;
			long bytesSent = 0;
			int previousDataIndex = 0;

			BinaryReader BReader = new BinaryReader(File.Open(localFile, FileMode.Open, FileAccess.Read, FileShare.Read));
			EndPoint receiveFromEP = null;
			Socket udpSocket = null;

			try
			{
				IPEndPoint remoteEP = new IPEndPoint(remoteAddress, 69);
				udpSocket = new Socket(remoteEP.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
				receiveFromEP = remoteEP;

				IPEndPoint localEP = new IPEndPoint(localAddress, 0);
				udpSocket.Bind(localEP);

				FileInfo fileInfo = new FileInfo(localFile);
				long fileSize = fileInfo.Length;

				// send WRQ request
				byte[] sendData = _packetBuilder.Request(OpCodes.WRQ, remoteFile, mode, blockSize, fileSize, timeout);
				byte[] recvData = new byte[blockSize];
				udpSocket.ReceiveTimeout = timeout * 1000;//in milliseconds

				int ntry = 1;
				int receivedLen = 0;
				// A timeout is caught inside the task and returns length 0, which makes the loop
				// try again; after two empty tries PutAsync returns false.
				while (receivedLen == 0 && ntry <= 2)
				{
					Console.WriteLine($"Connecting to {remoteAddress}...[try {ntry}]");
					await Task.Run(() => udpSocket.SendTo(sendData, remoteEP));
					// The blocking receive runs on a pool thread so the caller's thread is not
					// held for up to the timeout.
					receivedLen = await Task.Run(() =>
					{
						int l = 0;
						try
						{
							l = udpSocket.ReceiveFrom(recvData, ref receiveFromEP);
						}
						catch (SocketException ex)
						{
							Console.WriteLine($"Connection to {remoteAddress} failed: {ex.Message}");
						}
						return l;
					});
					ntry++;
				}
				if (receivedLen == 0)
					return false;

				Console.WriteLine($"Connection to {remoteAddress} established, now transferring data...");

				udpSocket.ReceiveTimeout = timeout * 1000;
				remoteEP.Port = ((IPEndPoint)receiveFromEP).Port; //Get new remote port. Server binds a new port to you for file transfer

				ErrorPacket transferError = null;

				do //loop and get all packets
				{
					OpCodes opCode = _packetReader.ReadOpCode(recvData);

					if (opCode == OpCodes.ACK)
					{
						block = _packetBuilder.IncrementBlock(recvData, block);
						if (block[0] * 256 + block[1] == 0)
							page++;

						// Same index rule as Put: page * 65536 plus the two block bytes, with
						// block 1 starting at file offset 0.
						int index = page * 256 * 256 + block[0] * 256 + block[1];

						int pos = (index - 1) * blockSize;
						BReader.BaseStream.Seek(pos, SeekOrigin.Begin);
						sendData = BReader.ReadBytes(blockSize);
						if (index > previousDataIndex)
						{
							bytesSent += sendData.Length;
							// Percent of the file sent so far; with 1536 of 2048 bytes sent this
							// reports 75.
							if (progress != null)
								progress.Report((int)(fileSize == 0 ? 100 : bytesSent * 100 / fileSize));
						}
						sendData = _packetBuilder.Data(sendData, block[0], block[1]);
						if (sendData.Length >= blockSize + 4)
						{
							previousDataIndex = block[0] * 256 + block[1];
							await Task.Run(() => udpSocket.SendTo(sendData, remoteEP));
							await Task.Run(() => udpSocket.ReceiveFrom(recvData, ref receiveFromEP));

							remoteEP.Port = ((IPEndPoint)receiveFromEP).Port; //Get new remote port. Server binds a new port to you for file transfer
							continue;
						}
						//Last data packet to send
						do
						{
							await Task.Run(() => udpSocket.SendTo(sendData, remoteEP));
							await Task.Run(() => udpSocket.ReceiveFrom(recvData, ref receiveFromEP));

							remoteEP.Port = ((IPEndPoint)receiveFromEP).Port; //Get new remote port. Server binds a new port to you for file transfer
						}
						while (!_packetReader.CompareBlocks(sendData, recvData));
						break;
					}
					else if (opCode == OpCodes.OACK) //Options acknowledgment
					{
						sendData = BReader.ReadBytes(blockSize);
						sendData = _packetBuilder.Data(sendData, 0, 1);
						bytesSent += sendData.Length - 4;

						if (sendData.Length >= blockSize + 4)
						{
							previousDataIndex = block[0] * 256 + block[1];
							await Task.Run(() => udpSocket.SendTo(sendData, remoteEP));
							await Task.Run(() => udpSocket.ReceiveFrom(recvData, ref receiveFromEP));

							remoteEP.Port = ((IPEndPoint)receiveFromEP).Port; //Get new remote port. Server binds a new port to you for file transfer
							continue;
						}
						//Last data packet to send
						do
						{
							await Task.Run(() => udpSocket.SendTo(sendData, remoteEP));
							await Task.Run(() => udpSocket.ReceiveFrom(recvData, ref receiveFromEP));

							remoteEP.Port = ((IPEndPoint)receiveFromEP).Port; //Get new remote port. Server binds a new port to you for file transfer
						}
						while (!_packetReader.CompareBlocks(sendData, recvData));
						break;
					}
					else if (opCode == OpCodes.ERROR)
					{
						transferError = _packetReader.ReadError(recvData);
						break;
					}

					previousDataIndex = block[0] * 256 + block[1];
					await Task.Run(() => udpSocket.SendTo(sendData, remoteEP));
					await Task.Run(() => udpSocket.ReceiveFrom(recvData, ref receiveFromEP));
					remoteEP.Port = ((IPEndPoint)receiveFromEP).Port; //Get new remote port. Server binds a new port to you for file transfer

				} while (true);

				return (transferError == null);
			}
			catch (Exception ex)
			{
				System.Console.WriteLine("Err:" + ex.Message);
				return false;
			}
			finally
			{
				BReader.Close();
				udpSocket.Close();
			}

		}

		public bool Put(string file, IPAddress localAddress, IPAddress remoteAddress)
		{
			// The remote name is the local file name without its directory.
			return Put(file, Path.GetFileName(file), localAddress, remoteAddress, Mode, BlockSize, Timeout);
		}
		public bool Put(string localFile, string remoteFile, IPAddress localAddress, IPAddress remoteAddress)
		{
			return Put(localFile, remoteFile, localAddress, remoteAddress, Mode, BlockSize, Timeout);
		}
		public async Task<bool> PutAsync(string file, IPAddress localAddress, IPAddress remoteAddress, IProgress<int> progress = null)
		{
			return await PutAsync(file, Path.GetFileName(file), localAddress, remoteAddress, Mode, BlockSize, Timeout, progress);
		}
		public async Task<bool> PutAsync(string localFile, string remoteFile, IPAddress localAddress, IPAddress remoteAddress, IProgress<int> progress = null)
		{
			return await PutAsync(localFile, remoteFile, localAddress, remoteAddress, Mode, BlockSize, Timeout, progress);
		}

		#endregion
	}
}
