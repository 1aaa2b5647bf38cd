// Stands in for SQL Server, which cannot run here: a small TDS 7.4 server on 127.0.0.1 that answers
// the library's SqlClient (pre-login without encryption, login, RPC calls of stored procedures)
// and runs the procedures of Procedures.cs on an in-memory SQLite database.
// Usage: dotnet run --project stubs/SqlServer -- PORT
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn
{
	public class Program
	{
		public static void Main(string[] args)
		{
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
			Procedures Procedures = new Procedures();
			TcpListener Listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
			Listener.Start();
			Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + args[0]);
			while (true)
			{
				TcpClient Client = Listener.AcceptTcpClient();
				new Thread(() => new Session(Client, Procedures).Run()) { IsBackground = true }.Start();
			}
		}
	}

	//一个参数：名称、类型信息、值；输出参数的值由存储过程改写
	public class Parameter
	{
		public string Name;
		public bool Output;
		public byte Type;
		public byte[] TypeInfo;
		public object Value;
	}

	//一个连接：读取请求报文，写回令牌流
	public class Session
	{
		//Chinese_PRC_CI_AS：LCID 0x0804，不区分大小写、假名及全半角；varchar 使用代码页 936
		private static readonly byte[] Collation = { 0x04, 0x08, 0xD0, 0x00, 0x00 };
		private static readonly Encoding Ansi = Encoding.GetEncoding(936);
		private const int PacketSize = 4096;
		private readonly TcpClient Client;
		private readonly NetworkStream Stream;
		private readonly Procedures Procedures;

		public Session(TcpClient client, Procedures procedures)
		{
			Client = client;
			Stream = client.GetStream();
			Procedures = procedures;
		}

		public void Run()
		{
			try
			{
				byte Type;
				byte[] Message;
				while ((Message = ReadMessage(out Type)) != null)
				{
					// Only pre-login, login, RPC and attention messages are handled; a SQL batch
					// (type 0x01) gets an error here, whereas SQL Server would run it.
					switch (Type)
					{
						case 0x12: Send(PreLogin()); break;
						case 0x10: Send(Login(Message)); break;
						case 0x03: Send(Rpc(Message)); break;
						case 0x06: Send(Done(0xFD, 0x20, 0, 0)); break;
						default: Send(Failed(0xFD, "The SQL Server stand-in takes stored procedure calls only.", 50000)); break;
					}
				}
			}
			catch (IOException) { }
			finally { Client.Close(); }
		}

		//一个报文由若干个包组成，最后一个包的状态带有 EOM（0x01）
		private byte[] ReadMessage(out byte Type)
		{
			MemoryStream Message = new MemoryStream();
			byte[] Header = new byte[8];
			Type = 0;
			do
			{
				if (Stream.ReadAtLeast(Header, 8, false) < 8)
					return null;
				Type = Header[0];
				byte[] Body = new byte[(Header[2] << 8 | Header[3]) - 8];
				Stream.ReadExactly(Body);
				Message.Write(Body);
			}
			while ((Header[1] & 0x01) == 0);
			return Message.ToArray();
		}

		private void Send(byte[] Payload)
		{
			int Offset = 0;
			byte Id = 1;
			do
			{
				int Length = Math.Min(PacketSize - 8, Payload.Length - Offset);
				bool Last = Offset + Length == Payload.Length;
				byte[] Packet = new byte[Length + 8];
				Packet[0] = 0x04;
				Packet[1] = (byte)(Last ? 0x01 : 0x00);
				Packet[2] = (byte)((Length + 8) >> 8);
				Packet[3] = (byte)(Length + 8);
				Packet[6] = Id++;
				Array.Copy(Payload, Offset, Packet, 8, Length);
				Stream.Write(Packet);
				Offset += Length;
			}
			while (Offset < Payload.Length);
		}

		//预登录应答：VERSION、ENCRYPTION（2 = 不支持加密）、INSTOPT、MARS
		private static byte[] PreLogin()
		{
			// Answering ENCRYPTION with 2 means the session never switches to TLS, so a client
			// that requires encryption cannot connect, while SQL Server can negotiate it.
			byte[][] Options = { new byte[] { 11, 0, 0, 0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[] { 0 } };
			byte[] Tokens = { 0x00, 0x01, 0x02, 0x04 };
			MemoryStream Payload = new MemoryStream();
			int Offset = Options.Length * 5 + 1;
			for (int i = 0; i < Options.Length; i++)
			{
				Payload.Write(new byte[] { Tokens[i], (byte)(Offset >> 8), (byte)Offset, 0, (byte)Options[i].Length });
				Offset += Options[i].Length;
			}
			Payload.WriteByte(0xFF);
			foreach (byte[] Option in Options)
				Payload.Write(Option);
			return Payload.ToArray();
		}

		//登录应答：任何用户名及密码都可登录
		private static byte[] Login(byte[] Login7)
		{
			// Only the database name is read from LOGIN7; user name and password are ignored where
			// SQL Server would check them, and any database name is accepted and echoed back as
			// the current one.
			string Database = Encoding.Unicode.GetString(Login7, BitConverter.ToUInt16(Login7, 68), BitConverter.ToUInt16(Login7, 70) * 2);
			if (Database == string.Empty)
				Database = "master";
			MemoryStream Payload = new MemoryStream();
			BinaryWriter Writer = new BinaryWriter(Payload);
			Token(Writer, 0xAD, Body =>
			{
				Body.Write((byte)1);
				Body.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
				BVarChar(Body, "SQL Server stand-in");
				Body.Write(new byte[] { 11, 0, 0, 0 });
			});
			Token(Writer, 0xE3, Body => { Body.Write((byte)1); BVarChar(Body, Database); BVarChar(Body, "master"); });
			Token(Writer, 0xE3, Body => { Body.Write((byte)7); Body.Write((byte)Collation.Length); Body.Write(Collation); Body.Write((byte)0); });
			Token(Writer, 0xE3, Body => { Body.Write((byte)4); BVarChar(Body, PacketSize.ToString()); BVarChar(Body, PacketSize.ToString()); });
			Writer.Write(Done(0xFD, 0, 0, 0));
			return Payload.ToArray();
		}

		//RPC：ALL_HEADERS，过程名，选项，然后是参数（名称、状态、TYPE_INFO、值）
		private byte[] Rpc(byte[] Request)
		{
			int Position = (int)BitConverter.ToUInt32(Request, 0);
			int NameLength = BitConverter.ToUInt16(Request, Position);
			string Name = Encoding.Unicode.GetString(Request, Position + 2, NameLength * 2);
			Position += 2 + NameLength * 2 + 2;
			List<Parameter> Parameters = new List<Parameter>();
			while (Position < Request.Length)
			{
				Parameter Param = new Parameter();
				Param.Name = Encoding.Unicode.GetString(Request, Position + 1, Request[Position] * 2);
				Position += 1 + Request[Position] * 2;
				Param.Output = (Request[Position] & 0x01) != 0;
				Param.Type = Request[Position + 1];
				int InfoLength = Param.Type == 0x26 ? 1 : 7;
				Param.TypeInfo = Request.AsSpan(Position + 2, InfoLength).ToArray();
				Position += 2 + InfoLength;
				Param.Value = ReadValue(Request, ref Position, Param.Type);
				Parameters.Add(Param);
			}

			MemoryStream Payload = new MemoryStream();
			BinaryWriter Writer = new BinaryWriter(Payload);
			Call Call;
			try
			{
				Call = Procedures.Run(Name, Parameters);
			}
			catch (Exception e)
			{
				return Failed(0xFE, e.Message, e is ProcedureException ? ((ProcedureException)e).Number : 50000);
			}
			foreach (Table Result in Call.Results)
				WriteTable(Writer, Result);
			Writer.Write((byte)0x79);
			Writer.Write(Call.ReturnStatus);
			for (int i = 0; i < Parameters.Count; i++)
			{
				if (!Parameters[i].Output)
					continue;
				Writer.Write((byte)0xAC);
				Writer.Write((ushort)i);
				BVarChar(Writer, Parameters[i].Name);
				Writer.Write((byte)0x01);
				Writer.Write(0u);
				Writer.Write((ushort)0x0001);
				Writer.Write(Parameters[i].Type);
				Writer.Write(Parameters[i].TypeInfo);
				WriteValue(Writer, Parameters[i].Type, Parameters[i].Value);
			}
			Writer.Write(Done(0xFE, 0x00, 0, 0));
			return Payload.ToArray();
		}

		private static object ReadValue(byte[] Request, ref int Position, byte Type)
		{
			if (Type == 0x26)
			{
				int Length = Request[Position++];
				Position += Length;
				return Length == 0 ? null : (object)(long)BitConverter.ToInt32(Request, Position - 4);
			}
			// Parameters of any type other than INTN, VARCHAR or NVARCHAR are not read, whereas
			// SQL Server accepts every TDS type.
			if (Type != 0xA7 && Type != 0xE7)
				throw new NotSupportedException("TDS type 0x" + Type.ToString("X2") + " is not supported by the stand-in.");
			int Bytes = BitConverter.ToUInt16(Request, Position);
			Position += 2;
			if (Bytes == 0xFFFF)
				return null;
			Position += Bytes;
			return (Type == 0xE7 ? Encoding.Unicode : Ansi).GetString(Request, Position - Bytes, Bytes);
		}

		private static void WriteValue(BinaryWriter Writer, byte Type, object Value)
		{
			if (Type == 0x26)
			{
				if (Value == null || Value is DBNull)
					Writer.Write((byte)0);
				else
				{
					Writer.Write((byte)4);
					Writer.Write(Convert.ToInt32(Value));
				}
				return;
			}
			if (Value == null || Value is DBNull)
			{
				Writer.Write((ushort)0xFFFF);
				return;
			}
			byte[] Bytes = (Type == 0xE7 ? Encoding.Unicode : Ansi).GetBytes(Convert.ToString(Value));
			Writer.Write((ushort)Bytes.Length);
			Writer.Write(Bytes);
		}

		//结果集：COLMETADATA，每行一个 ROW，然后 DONEINPROC；整数列为 INTN，其余为 NVARCHAR(4000)
		private static void WriteTable(BinaryWriter Writer, Table Result)
		{
			Writer.Write((byte)0x81);
			Writer.Write((ushort)Result.Columns.Length);
			for (int i = 0; i < Result.Columns.Length; i++)
			{
				Writer.Write(0u);
				Writer.Write((ushort)0x0001);
				// SQL Server would send each column's own type, length and nullability; here every
				// column is nullable and takes one of only these two shapes.
				if (Result.IsInteger[i])
					Writer.Write(new byte[] { 0x26, 4 });
				else
				{
					Writer.Write((byte)0xE7);
					Writer.Write((ushort)8000);
					Writer.Write(Collation);
				}
				BVarChar(Writer, Result.Columns[i]);
			}
			foreach (object[] Row in Result.Rows)
			{
				Writer.Write((byte)0xD1);
				for (int i = 0; i < Row.Length; i++)
					WriteValue(Writer, (byte)(Result.IsInteger[i] ? 0x26 : 0xE7), Row[i]);
			}
			Writer.Write(Done(0xFF, 0x11, 0xC1, Result.Rows.Count));
		}

		private static byte[] Failed(byte DoneType, string Message, int Number)
		{
			MemoryStream Payload = new MemoryStream();
			BinaryWriter Writer = new BinaryWriter(Payload);
			Token(Writer, 0xAA, Body =>
			{
				Body.Write(Number);
				Body.Write((byte)1);
				// Every error is sent with state 1 and severity 16, where SQL Server sets state
				// and severity per error.
				Body.Write((byte)16);
				Body.Write((ushort)Message.Length);
				Body.Write(Encoding.Unicode.GetBytes(Message));
				BVarChar(Body, "127.0.0.1");
				BVarChar(Body, "");
				Body.Write(1);
			});
			Writer.Write(Done(DoneType, 0x02, 0, 0));
			return Payload.ToArray();
		}

		private static byte[] Done(byte Type, ushort Status, ushort Command, long Count)
		{
			byte[] Token = new byte[13];
			Token[0] = Type;
			BitConverter.TryWriteBytes(Token.AsSpan(1), Status);
			BitConverter.TryWriteBytes(Token.AsSpan(3), Command);
			BitConverter.TryWriteBytes(Token.AsSpan(5), Count);
			return Token;
		}

		private static void Token(BinaryWriter Writer, byte Type, Action<BinaryWriter> Write)
		{
			MemoryStream Body = new MemoryStream();
			Write(new BinaryWriter(Body));
			Writer.Write(Type);
			Writer.Write((ushort)Body.Length);
			Writer.Write(Body.ToArray());
		}

		private static void BVarChar(BinaryWriter Writer, string Value)
		{
			Writer.Write((byte)Value.Length);
			Writer.Write(Encoding.Unicode.GetBytes(Value));
		}
	}
}
