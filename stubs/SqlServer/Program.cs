// SQL Server stand-in for the Vault Toolkit's tests and example: SQL Server can't be had on this
// machine, so this small TDS server takes the stored-procedure calls that SqlAccessor makes and
// hands each one on to the PostgreSQL function of the same name, as
// SELECT * FROM proc(arg => $1, ...) with the values as Npgsql parameters. Rows come back as a
// result set, output parameters as return values, transactions go onto the session's PostgreSQL
// connection and PostgreSQL errors come back as SQL errors. No SQL batches, no TLS, no MARS.
//
// Usage: SqlServer PORT "POSTGRESQL CONNECTION STRING"   (listens on 127.0.0.1:PORT)
using System.Buffers.Binary;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;
using NpgsqlTypes;

// Each accepted client gets its own Session on a thread-pool task, and each login opens a separate
// PostgreSQL connection for it. Unlike SQL Server, a session answers only prelogin, login, RPC,
// transaction-manager and attention messages; anything else gets an error and the connection stays
// open.
Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
listener.Start();
Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + args[0]);
while (true)
{
	TcpClient client = await listener.AcceptTcpClientAsync();
	_ = Task.Run(() => new Session(client, args[1]).Run());
}

/// <summary>A parameter's or column's TDS type: its token, maximum length and raw TYPE_INFO bytes.</summary>
record TypeInfo(byte Type, int MaxLength, byte[] Raw);

/// <summary>One client connection and its PostgreSQL connection.</summary>
class Session
{
	static readonly Regex Identifier = new Regex("^[A-Za-z_][A-Za-z0-9_]*$");
	static readonly Encoding VarCharEncoding = Encoding.GetEncoding(1252);
	static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
	static long lastTransactionId;

	readonly TcpClient client;
	readonly NetworkStream stream;
	readonly string postgres;
	NpgsqlConnection db;
	NpgsqlTransaction transaction;
	long transactionId;
	int packetSize = 4096;

	public Session(TcpClient client, string postgres)
	{
		this.client = client;
		this.postgres = postgres;
		stream = client.GetStream();
	}

	public void Run()
	{
		try
		{
			while (true)
			{
				(byte type, byte status, byte[] payload) = ReadMessage();
				// Unlike SQL Server, which resets the whole session state on this flag, only an
				// open transaction is rolled back here.
				if ((status & 0x08) != 0 && transaction != null)
				{
					// the first request on a pooled connection: drop what the last user left
					transaction.Rollback();
					transaction = null;
				}
				switch (type)
				{
					case 0x12: Send(PreLoginResponse()); break;
					case 0x10: Login(payload); break;
					case 0x03: Send(Rpc(payload)); break;
					case 0x0E: Send(TransactionRequest(payload)); break;
					case 0x06: Send(Done(0xFD, 0x0020, 0, 0)); break;
					default: Send(Error("Only stored procedure calls are supported.", "").Concat(Done(0xFD, 0x0002, 0, 0)).ToArray()); break;
				}
			}
		}
		catch (EndOfStreamException) { }
		catch (IOException) { }
		finally
		{
			db?.Dispose();
			client.Dispose();
		}
	}

	#region Packets

	(byte, byte, byte[]) ReadMessage()
	{
		MemoryStream message = new MemoryStream();
		byte type = 0, firstStatus = 0;
		bool first = true;
		while (true)
		{
			byte[] header = new byte[8];
			stream.ReadExactly(header);
			int length = BinaryPrimitives.ReadUInt16BigEndian(header.AsSpan(2));
			byte[] body = new byte[length - 8];
			stream.ReadExactly(body);
			message.Write(body);
			if (first) { type = header[0]; firstStatus = header[1]; first = false; }
			if ((header[1] & 0x01) != 0) return (type, firstStatus, message.ToArray());
		}
	}

	void Send(byte[] payload)
	{
		int chunk = packetSize - 8;
		byte packetId = 1;
		for (int offset = 0; offset < payload.Length || offset == 0; offset += chunk)
		{
			int length = Math.Min(chunk, payload.Length - offset);
			byte[] packet = new byte[length + 8];
			packet[0] = 0x04;
			packet[1] = (byte)(offset + length >= payload.Length ? 0x01 : 0x00);
			BinaryPrimitives.WriteUInt16BigEndian(packet.AsSpan(2), (ushort)packet.Length);
			packet[6] = packetId++;
			Array.Copy(payload, offset, packet, 8, length);
			stream.Write(packet);
			if (payload.Length == 0) break;
		}
	}

	#endregion

	#region Login

	static byte[] PreLoginResponse()
	{
		// VERSION, ENCRYPTION (0x02: not supported), INSTOPT, THREADID, MARS, then the terminator
		byte[][] values = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
		MemoryStream result = new MemoryStream();
		int offset = values.Length * 5 + 1;
		for (int i = 0; i < values.Length; i++)
		{
			result.WriteByte((byte)i);
			result.Write(new[] { (byte)(offset >> 8), (byte)offset, (byte)(values[i].Length >> 8), (byte)values[i].Length });
			offset += values[i].Length;
		}
		result.WriteByte(0xFF);
		foreach (byte[] value in values) result.Write(value);
		return result.ToArray();
	}

	void Login(byte[] payload)
	{
		// Unlike SQL Server, no user name or password is read or checked, so any login succeeds,
		// and the requested packet size is taken as sent.
		int requested = BinaryPrimitives.ReadInt32LittleEndian(payload.AsSpan(8));
		db = new NpgsqlConnection(postgres);
		db.Open();

		BinaryWriter w = Writer(out MemoryStream result);
		// The database is always reported as vault, whatever the login asked for, whereas SQL
		// Server switches to the requested database.
		EnvChange(w, 1, BVarChar("vault"), BVarChar("master"));
		EnvChange(w, 7, BVarByte(Collation), BVarByte(Array.Empty<byte>()));
		byte[] program = BVarChar("Vault SQL Server stand-in");
		w.Write((byte)0xAD);
		w.Write((ushort)(1 + 4 + program.Length + 4));
		w.Write((byte)1);
		w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
		w.Write(program);
		w.Write(new byte[] { 15, 0, 0x07, 0xD0 });
		EnvChange(w, 4, BVarChar(requested.ToString()), BVarChar("4096"));
		w.Write(Done(0xFD, 0, 0, 0));
		Send(result.ToArray());
		packetSize = requested;
	}

	#endregion

	#region Transactions

	byte[] TransactionRequest(byte[] payload)
	{
		int p = BinaryPrimitives.ReadInt32LittleEndian(payload);
		int requestType = BinaryPrimitives.ReadUInt16LittleEndian(payload.AsSpan(p));
		BinaryWriter w = Writer(out MemoryStream result);
		byte[] id = BitConverter.GetBytes(transactionId);
		switch (requestType)
		{
			case 5:
				transaction = db.BeginTransaction();
				transactionId = Interlocked.Increment(ref lastTransactionId);
				EnvChange(w, 8, BVarByte(BitConverter.GetBytes(transactionId)), BVarByte(Array.Empty<byte>()));
				break;
			case 7:
				transaction?.Commit();
				transaction = null;
				EnvChange(w, 9, BVarByte(Array.Empty<byte>()), BVarByte(id));
				break;
			case 8:
				transaction?.Rollback();
				transaction = null;
				EnvChange(w, 10, BVarByte(Array.Empty<byte>()), BVarByte(id));
				break;
		}
		w.Write(Done(0xFD, 0, 0, 0));
		return result.ToArray();
	}

	#endregion

	#region Stored procedures

	byte[] Rpc(byte[] payload)
	{
		string procedure = "";
		try
		{
			int p = BinaryPrimitives.ReadInt32LittleEndian(payload);
			int nameLength = BinaryPrimitives.ReadUInt16LittleEndian(payload.AsSpan(p));
			if (nameLength == 0xFFFF) throw new NotSupportedException("Procedure ids are not supported.");
			procedure = Encoding.Unicode.GetString(payload, p + 2, nameLength * 2);
			p += 2 + nameLength * 2 + 2;
			procedure = procedure.Replace("[", "").Replace("]", "");
			// Brackets and any schema or database prefix are dropped, so dbo.X and other.X reach
			// the same PostgreSQL function, unlike SQL Server, which resolves the schema.
			procedure = procedure.Substring(procedure.LastIndexOf('.') + 1);
			CheckIdentifier(procedure);

			List<string> arguments = new List<string>();
			List<(string Name, TypeInfo Type)> outputs = new List<(string, TypeInfo)>();
			NpgsqlCommand command = new NpgsqlCommand { Connection = db, Transaction = transaction };
			while (p < payload.Length && payload[p] != 0x80 && payload[p] != 0xFF)
			{
				string name = Encoding.Unicode.GetString(payload, p + 1, payload[p] * 2);
				p += 1 + payload[p] * 2;
				byte status = payload[p++];
				TypeInfo type = ReadTypeInfo(payload, ref p);
				object value = ReadValue(payload, ref p, type);
				// An output parameter's incoming value is read past but never passed to the
				// function, whereas SQL Server hands output parameters in as inputs too.
				if ((status & 0x01) != 0)
				{
					outputs.Add((name, type));
					continue;
				}
				string argument = name.TrimStart('@');
				CheckIdentifier(argument);
				arguments.Add(argument + " => $" + (command.Parameters.Count + 1));
				command.Parameters.Add(new NpgsqlParameter { NpgsqlDbType = NpgsqlDbType.Unknown, Value = (object)ToText(value) ?? DBNull.Value });
			}
			command.CommandText = "SELECT * FROM " + procedure + "(" + string.Join(", ", arguments) + ")";
			return Execute(command, procedure, outputs);
		}
		catch (Exception e)
		{
			string message = e is PostgresException pe ? pe.MessageText : e.Message;
			return Error(message, procedure).Concat(Done(0xFE, 0x0002, 0, 0)).ToArray();
		}
	}

	byte[] Execute(NpgsqlCommand command, string procedure, List<(string Name, TypeInfo Type)> outputs)
	{
		if (transaction != null) new NpgsqlCommand("SAVEPOINT rpc", db, transaction).ExecuteNonQuery();
		try
		{
			BinaryWriter w = Writer(out MemoryStream result);
			Dictionary<string, object> outputValues = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
			using (NpgsqlDataReader reader = command.ExecuteReader())
			{
				if (outputs.Count > 0)
				{
					if (reader.Read())
						for (int i = 0; i < reader.FieldCount; i++) outputValues[reader.GetName(i)] = reader.GetValue(i);
				}
				else if (!(reader.FieldCount == 1 && reader.GetDataTypeName(0) == "void"))
				{
					WriteResultSet(w, reader);
				}
			}
			if (transaction != null) new NpgsqlCommand("RELEASE SAVEPOINT rpc", db, transaction).ExecuteNonQuery();

			// The return status is always 0, whereas SQL Server returns the procedure's RETURN
			// value.
			w.Write((byte)0x79);
			w.Write(0);
			for (int i = 0; i < outputs.Count; i++)
			{
				outputValues.TryGetValue(outputs[i].Name.TrimStart('@'), out object value);
				w.Write((byte)0xAC);
				w.Write((ushort)i);
				w.Write(BVarChar(outputs[i].Name));
				w.Write((byte)0x01);
				w.Write(0);
				w.Write((ushort)0);
				w.Write(outputs[i].Type.Raw);
				WriteValue(w, outputs[i].Type, value);
			}
			w.Write(Done(0xFE, 0, 0xE0, 0));
			return result.ToArray();
		}
		catch
		{
			if (transaction != null) new NpgsqlCommand("ROLLBACK TO SAVEPOINT rpc", db, transaction).ExecuteNonQuery();
			throw;
		}
	}

	static void WriteResultSet(BinaryWriter w, NpgsqlDataReader reader)
	{
		TypeInfo[] types = new TypeInfo[reader.FieldCount];
		w.Write((byte)0x81);
		w.Write((ushort)reader.FieldCount);
		for (int i = 0; i < reader.FieldCount; i++)
		{
			types[i] = ColumnType(reader.GetFieldType(i));
			w.Write(0);
			w.Write((ushort)0x0001);
			w.Write(types[i].Raw);
			w.Write(BVarChar(reader.GetName(i)));
		}
		long rows = 0;
		while (reader.Read())
		{
			w.Write((byte)0xD1);
			for (int i = 0; i < types.Length; i++) WriteValue(w, types[i], reader.GetValue(i));
			rows++;
		}
		w.Write(Done(0xFF, 0x0011, 0xC1, rows));
	}

	static TypeInfo ColumnType(Type type)
	{
		if (type == typeof(short)) return new TypeInfo(0x26, 2, new byte[] { 0x26, 2 });
		if (type == typeof(int)) return new TypeInfo(0x26, 4, new byte[] { 0x26, 4 });
		if (type == typeof(long)) return new TypeInfo(0x26, 8, new byte[] { 0x26, 8 });
		if (type == typeof(bool)) return new TypeInfo(0x68, 1, new byte[] { 0x68, 1 });
		if (type == typeof(DateTime)) return new TypeInfo(0x6F, 8, new byte[] { 0x6F, 8 });
		// Every other column type, decimals and floats included, goes out as nvarchar text, where
		// SQL Server would send the native type.
		return new TypeInfo(0xE7, 8000, new byte[] { 0xE7, 0x40, 0x1F }.Concat(Collation).ToArray());
	}

	static void CheckIdentifier(string name)
	{
		if (!Identifier.IsMatch(name)) throw new ArgumentException("Not a valid name: " + name);
	}

	static string ToText(object value)
	{
		switch (value)
		{
			case null: return null;
			case DateTime d: return d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
			case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
			default: return value.ToString();
		}
	}

	#endregion

	#region Types and values

	static TypeInfo ReadTypeInfo(byte[] b, ref int p)
	{
		int start = p;
		byte type = b[p++];
		int maxLength;
		switch (type)
		{
			case 0x26: case 0x68: case 0x6D: case 0x6F:
				maxLength = b[p++];
				break;
			case 0xA7: case 0xAF: case 0xE7: case 0xEF:
				maxLength = BinaryPrimitives.ReadUInt16LittleEndian(b.AsSpan(p));
				p += 2 + 5;
				break;
			default:
				throw new NotSupportedException("Parameter type 0x" + type.ToString("X2") + " is not supported.");
		}
		return new TypeInfo(type, maxLength, b[start..p]);
	}

	static object ReadValue(byte[] b, ref int p, TypeInfo type)
	{
		if (type.Type == 0x26 || type.Type == 0x68 || type.Type == 0x6D || type.Type == 0x6F)
		{
			int length = b[p++];
			ReadOnlySpan<byte> v = b.AsSpan(p, length);
			p += length;
			if (length == 0) return null;
			switch (type.Type)
			{
				case 0x26: return length == 1 ? v[0] : length == 2 ? BinaryPrimitives.ReadInt16LittleEndian(v) : length == 4 ? BinaryPrimitives.ReadInt32LittleEndian(v) : BinaryPrimitives.ReadInt64LittleEndian(v);
				case 0x68: return v[0] != 0;
				case 0x6D: return length == 4 ? BinaryPrimitives.ReadSingleLittleEndian(v) : BinaryPrimitives.ReadDoubleLittleEndian(v);
				default:
					if (length == 4)
						return new DateTime(1900, 1, 1).AddDays(BinaryPrimitives.ReadUInt16LittleEndian(v)).AddMinutes(BinaryPrimitives.ReadUInt16LittleEndian(v[2..]));
					return new DateTime(1900, 1, 1).AddDays(BinaryPrimitives.ReadInt32LittleEndian(v)).AddMilliseconds(Math.Round(BinaryPrimitives.ReadUInt32LittleEndian(v[4..]) / 0.3));
			}
		}
		byte[] bytes;
		if (type.MaxLength == 0xFFFF)
		{
			// PLP: total length, then chunks until a zero-length one
			ulong total = BinaryPrimitives.ReadUInt64LittleEndian(b.AsSpan(p));
			p += 8;
			if (total == ulong.MaxValue) return null;
			MemoryStream data = new MemoryStream();
			for (int chunk; (chunk = BinaryPrimitives.ReadInt32LittleEndian(b.AsSpan(p))) != 0; p += chunk)
			{
				p += 4;
				data.Write(b, p, chunk);
			}
			p += 4;
			bytes = data.ToArray();
		}
		else
		{
			int length = BinaryPrimitives.ReadUInt16LittleEndian(b.AsSpan(p));
			p += 2;
			if (length == 0xFFFF) return null;
			bytes = b[p..(p + length)];
			p += length;
		}
		return (type.Type == 0xE7 || type.Type == 0xEF ? Encoding.Unicode : VarCharEncoding).GetString(bytes);
	}

	static void WriteValue(BinaryWriter w, TypeInfo type, object value)
	{
		bool isNull = value == null || value is DBNull;
		switch (type.Type)
		{
			case 0x26:
				if (isNull) { w.Write((byte)0); return; }
				w.Write((byte)type.MaxLength);
				long number = Convert.ToInt64(value);
				if (type.MaxLength == 1) w.Write((byte)number);
				else if (type.MaxLength == 2) w.Write((short)number);
				else if (type.MaxLength == 4) w.Write((int)number);
				else w.Write(number);
				return;
			case 0x68:
				if (isNull) { w.Write((byte)0); return; }
				w.Write((byte)1);
				w.Write((byte)(Convert.ToBoolean(value) ? 1 : 0));
				return;
			case 0x6D:
				if (isNull) { w.Write((byte)0); return; }
				w.Write((byte)8);
				w.Write(Convert.ToDouble(value));
				return;
			case 0x6F:
				if (isNull) { w.Write((byte)0); return; }
				DateTime date = Convert.ToDateTime(value);
				w.Write((byte)8);
				w.Write((int)(date.Date - new DateTime(1900, 1, 1)).TotalDays);
				w.Write((uint)Math.Round(date.TimeOfDay.TotalMilliseconds * 0.3));
				return;
			default:
				if (isNull) { w.Write((ushort)0xFFFF); return; }
				string text = ToText(value);
				byte[] bytes = (type.Type == 0xE7 || type.Type == 0xEF ? Encoding.Unicode : VarCharEncoding).GetBytes(text);
				w.Write((ushort)bytes.Length);
				w.Write(bytes);
				return;
		}
	}

	#endregion

	#region Tokens

	static BinaryWriter Writer(out MemoryStream stream)
	{
		stream = new MemoryStream();
		return new BinaryWriter(stream, Encoding.Unicode);
	}

	static byte[] BVarChar(string text)
	{
		return new[] { (byte)text.Length }.Concat(Encoding.Unicode.GetBytes(text)).ToArray();
	}

	static byte[] BVarByte(byte[] data)
	{
		return new[] { (byte)data.Length }.Concat(data).ToArray();
	}

	static void EnvChange(BinaryWriter w, byte type, byte[] newValue, byte[] oldValue)
	{
		w.Write((byte)0xE3);
		w.Write((ushort)(1 + newValue.Length + oldValue.Length));
		w.Write(type);
		w.Write(newValue);
		w.Write(oldValue);
	}

	static byte[] Done(byte token, ushort status, ushort command, long rows)
	{
		BinaryWriter w = Writer(out MemoryStream result);
		w.Write(token);
		w.Write(status);
		w.Write(command);
		w.Write(rows);
		return result.ToArray();
	}

	static byte[] Error(string message, string procedure)
	{
		BinaryWriter w = Writer(out MemoryStream body);
		// Every error gets number 50000, state 1 and severity 16, where SQL Server gives each
		// error its own number, so code that tells errors apart by number sees only 50000.
		w.Write(50000);
		w.Write((byte)1);
		w.Write((byte)16);
		w.Write((ushort)message.Length);
		w.Write(Encoding.Unicode.GetBytes(message));
		w.Write(BVarChar("vault"));
		w.Write(BVarChar(procedure));
		w.Write(1);
		return new byte[] { 0xAA, (byte)body.Length, (byte)(body.Length >> 8) }.Concat(body.ToArray()).ToArray();
	}

	#endregion
}
