// Stand-in for Microsoft SQL Server, which can't be had here: a TDS 7.4 listener on 127.0.0.1
// that accepts any login (sign-in is not rebuilt) and answers "select * from NAME" with the rows
// of NAME.csv in its folder ("()" dropped from the name; the first line names the columns, every
// column nvarchar), and any other name with an ERROR token, as SQL Server answers an unknown object.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Stubs
{
	public class StandInSqlServer : IDisposable
	{
		private const byte TDS_SQLBATCH = 0x01, TDS_REPLY = 0x04, TDS_LOGIN7 = 0x10, TDS_PRELOGIN = 0x12;
		private const int PACKET_SIZE = 4096;
		private const string strServer = "StandInSqlServer";
		private readonly string folder;
		private readonly TcpListener listener;

		/// <summary>
		/// Starts serving the CSV files in the folder on the port (0: a free one).
		/// </summary>
		public StandInSqlServer(string folder, int port)
		{
			this.folder = folder;
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			new Thread(acceptClients) { IsBackground = true }.Start();
		}

		public int Port
		{
			get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
		}

		public void Dispose()
		{
			listener.Stop();
		}

		private void acceptClients()
		{
			try
			{
				while (true)
				{
					TcpClient client = listener.AcceptTcpClient();
					new Thread(() => serve(client)) { IsBackground = true }.Start();
				}
			}
			catch (SocketException) { } // stopped
			catch (ObjectDisposedException) { }
		}

		private void serve(TcpClient client)
		{
			using (client)
			{
				NetworkStream stream = client.GetStream();
				try
				{
					while (true)
					{
						byte type;
						byte[] message = readMessage(stream, out type);
						if (type == TDS_PRELOGIN)
							send(stream, preLoginReply());
						else if (type == TDS_LOGIN7)
							send(stream, loginReply());
						else if (type == TDS_SQLBATCH)
							send(stream, batchReply(message));
					}
				}
				catch (IOException) { } // the client has gone
			}
		}

		// A message is one packet or more, the last with status bit 0x01.
		private static byte[] readMessage(Stream stream, out byte type)
		{
			MemoryStream message = new MemoryStream();
			byte[] header = new byte[8];
			do
			{
				stream.ReadExactly(header);
				byte[] body = new byte[(header[2] << 8 | header[3]) - header.Length];
				stream.ReadExactly(body);
				message.Write(body);
			} while ((header[1] & 0x01) == 0);
			type = header[0];
			return message.ToArray();
		}

		private static void send(Stream stream, byte[] message)
		{
			int offset = 0;
			byte packetId = 1;
			do
			{
				int length = Math.Min(PACKET_SIZE - 8, message.Length - offset);
				byte[] packet = new byte[8 + length];
				packet[0] = TDS_REPLY;
				packet[1] = (byte)(offset + length == message.Length ? 0x01 : 0x00);
				packet[2] = (byte)(packet.Length >> 8);
				packet[3] = (byte)packet.Length;
				packet[6] = packetId++;
				Buffer.BlockCopy(message, offset, packet, 8, length);
				stream.Write(packet);
				offset += length;
			} while (offset < message.Length);
		}

		private static byte[] preLoginReply()
		{
			return new byte[] {
				0x00, 0, 11, 0, 6,          // VERSION: 6 bytes at 11
				0x01, 0, 17, 0, 1,          // ENCRYPTION: 1 byte at 17
				0xFF,
				15, 0, 0x07, 0xD0, 0, 0,    // 15.0.2000
				0x02 };                     // encryption not supported: no TLS
		}

		private static byte[] loginReply()
		{
			MemoryStream reply = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(reply);
			writer.Write((byte)0xAD); // LOGINACK
			writer.Write((ushort)(1 + 4 + 1 + strServer.Length * 2 + 4));
			writer.Write((byte)1); // T-SQL
			writer.Write(new byte[] { 0x74, 0, 0, 0x04 }); // TDS 7.4
			writeBVarChar(writer, strServer);
			writer.Write(new byte[] { 15, 0, 0x07, 0xD0 });
			writeDone(writer, 0x00, 0);
			return reply.ToArray();
		}

		private byte[] batchReply(byte[] message)
		{
			int headersLength = BitConverter.ToInt32(message, 0); // ALL_HEADERS counts itself
			string strQuery = Encoding.Unicode.GetString(message, headersLength, message.Length - headersLength);
			Match match = Regex.Match(strQuery, @"^\s*select\s+\*\s+from\s+([\w.\[\]()]+)\s*$", RegexOptions.IgnoreCase);
			string strName = match.Groups[1].Value.Replace("()", "");
			string strFile = Path.Combine(folder, strName + ".csv");
			MemoryStream reply = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(reply);
			if (!match.Success || !File.Exists(strFile))
			{
				writeError(writer, 208, "Invalid object name '" + (match.Success ? strName : strQuery) + "'.");
				writeDone(writer, 0x02, 0); // DONE_ERROR
				return reply.ToArray();
			}

			string[] lines = File.ReadAllLines(strFile);
			string[] columns = lines[0].Split(',');
			writer.Write((byte)0x81); // COLMETADATA
			writer.Write((ushort)columns.Length);
			foreach (string strColumn in columns)
			{
				writer.Write(0u); // user type
				writer.Write((ushort)0x0001); // nullable
				writer.Write((byte)0xE7); // NVARCHAR(4000)
				writer.Write((ushort)8000);
				writer.Write(new byte[] { 0x09, 0x04, 0xD0, 0x00, 0x34 }); // Latin1_General_CI_AS
				writeBVarChar(writer, strColumn);
			}
			long rowCount = 0;
			for (int i = 1; i < lines.Length; i++)
			{
				if (lines[i].Trim().Length == 0)
					continue;
				writer.Write((byte)0xD1); // ROW
				foreach (string strValue in lines[i].Split(','))
				{
					byte[] value = Encoding.Unicode.GetBytes(strValue);
					writer.Write((ushort)value.Length);
					writer.Write(value);
				}
				rowCount++;
			}
			writeDone(writer, 0x10, rowCount); // DONE_COUNT
			return reply.ToArray();
		}

		private static void writeError(BinaryWriter writer, int number, string strMessage)
		{
			writer.Write((byte)0xAA); // ERROR
			writer.Write((ushort)(4 + 1 + 1 + 2 + strMessage.Length * 2 + 1 + strServer.Length * 2 + 1 + 4));
			writer.Write(number);
			writer.Write((byte)1); // state
			writer.Write((byte)16); // class: a user's error
			writer.Write((ushort)strMessage.Length);
			writer.Write(Encoding.Unicode.GetBytes(strMessage));
			writeBVarChar(writer, strServer);
			writeBVarChar(writer, "");
			writer.Write(1); // line
		}

		private static void writeDone(BinaryWriter writer, ushort status, long rowCount)
		{
			writer.Write((byte)0xFD); // DONE
			writer.Write(status);
			writer.Write((ushort)0xC1); // SELECT
			writer.Write(rowCount);
		}

		private static void writeBVarChar(BinaryWriter writer, string strValue)
		{
			writer.Write((byte)strValue.Length);
			writer.Write(Encoding.Unicode.GetBytes(strValue));
		}
	}
}
