// Stand-in for SQL Server: speaks as much TDS 7.4 as Microsoft.Data.SqlClient needs to log in
// without encryption and call stored procedures, and hands each call to Procedures.
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn;

public sealed record TypeInfo(byte Type, int MaxLength, byte[] Raw)
{
    public bool IsPlp => MaxLength == 0xFFFF && Type is 0xA7 or 0xAF or 0xE7 or 0xEF;
    public bool IsUnicode => Type is 0xE7 or 0xEF;
}

public sealed class RpcParameter(string name, bool isOutput, TypeInfo type, object? value)
{
    public string Name { get; } = name;
    public bool IsOutput { get; } = isOutput;
    public TypeInfo Type { get; } = type;
    public object? Value { get; set; } = value;
}

public sealed class TdsServer : IDisposable
{
    private static readonly byte[] Collation = [0x09, 0x04, 0xD0, 0x00, 0x34];
    private static readonly Encoding Ansi;
    private readonly TcpListener listener;
    private readonly Procedures procedures;

    static TdsServer()
    {
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        Ansi = Encoding.GetEncoding(1252);
    }

    public TdsServer(int port, Procedures procedures)
    {
        this.procedures = procedures;
        this.listener = new TcpListener(IPAddress.Loopback, port);
        this.listener.Start();
        _ = this.AcceptAsync();
    }

    public int Port => ((IPEndPoint)this.listener.LocalEndpoint).Port;

    public void Dispose() => this.listener.Stop();

    private async Task AcceptAsync()
    {
        while (true)
        {
            TcpClient client;
            try { client = await this.listener.AcceptTcpClientAsync(); }
            catch (Exception) { return; }
            _ = Task.Run(() => this.Serve(client));
        }
    }

    private void Serve(TcpClient client)
    {
        using (client)
        {
            var stream = client.GetStream();
            try
            {
                while (ReadMessage(stream) is { } message)
                {
                    var w = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
                    switch (message.Type)
                    {
                        case 0x12: WritePreLoginReply(w); break;
                        case 0x10: WriteLoginReply(w); break;
                        case 0x03: this.Rpc(message.Body, w); break;
                        case 0x06: WriteDone(w, 0xFD, 0x0020, 0, 0); break;
                        // Any other request, such as a SQL batch, gets an empty DONE and runs
                        // nothing, while SQL Server would execute it.
                        default: WriteDone(w, 0xFD, 0, 0, 0); break;
                    }
                    WriteMessage(stream, ((MemoryStream)w.BaseStream).ToArray());
                }
            }
            catch (IOException)
            {
            }
        }
    }

    private static (byte Type, byte[] Body)? ReadMessage(Stream stream)
    {
        var body = new MemoryStream();
        var header = new byte[8];
        while (true)
        {
            if (stream.ReadAtLeast(header, 8, false) < 8)
                return null;
            var data = new byte[((header[2] << 8) | header[3]) - 8];
            stream.ReadExactly(data);
            body.Write(data);
            if ((header[1] & 0x01) != 0)
                return (header[0], body.ToArray());
        }
    }

    private static void WriteMessage(Stream stream, byte[] body)
    {
        const int payload = 4096 - 8;
        byte packetId = 1;
        for (int offset = 0; offset < body.Length || offset == 0; offset += payload)
        {
            int length = Math.Min(payload, body.Length - offset);
            bool last = offset + length >= body.Length;
            stream.Write([0x04, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0x33, packetId++, 0]);
            stream.Write(body, offset, length);
            if (last)
                break;
        }
        stream.Flush();
    }

    private static void WritePreLoginReply(BinaryWriter w)
    {
        // VERSION (6 bytes), ENCRYPTION = not supported, INSTOPT, MARS, then the terminator.
        byte[] options = [0x00, 0, 21, 0, 6, 0x01, 0, 27, 0, 1, 0x02, 0, 28, 0, 1, 0x04, 0, 29, 0, 1, 0xFF];
        w.Write(options);
        w.Write([16, 0, 0, 0, 0, 0, 0x02, 0x00, 0x00]);
    }

    /// <summary>
    /// Every login is accepted without checking the user or password, and the database (Security)
    /// and packet size (4096) are fixed, unlike SQL Server, which checks the credentials and
    /// applies the database and packet size the login asks for.
    /// </summary>
    private static void WriteLoginReply(BinaryWriter w)
    {
        WriteEnvChange(w, 1, BVarChar("Security"), BVarChar("master"));
        WriteEnvChange(w, 7, [5, .. Collation], [0]);
        WriteEnvChange(w, 4, BVarChar("4096"), BVarChar("4096"));
        byte[] name = BVarChar("SQL Server stand-in");
        w.Write((byte)0xAD);
        w.Write((ushort)(1 + 4 + name.Length + 4));
        w.Write([1, 0x74, 0x00, 0x00, 0x04]);
        w.Write(name);
        w.Write([16, 0, 0, 0]);
        WriteDone(w, 0xFD, 0, 0, 0);
    }

    private static void WriteEnvChange(BinaryWriter w, byte type, byte[] newValue, byte[] oldValue)
    {
        w.Write((byte)0xE3);
        w.Write((ushort)(1 + newValue.Length + oldValue.Length));
        w.Write(type);
        w.Write(newValue);
        w.Write(oldValue);
    }

    private static byte[] BVarChar(string text) => [(byte)text.Length, .. Encoding.Unicode.GetBytes(text)];

    private static void WriteDone(BinaryWriter w, byte token, ushort status, ushort command, long rows)
    {
        w.Write(token);
        w.Write(status);
        w.Write(command);
        w.Write(rows);
    }

    private void Rpc(byte[] body, BinaryWriter w)
    {
        var r = new BinaryReader(new MemoryStream(body), Encoding.Unicode);
        r.BaseStream.Position = r.ReadUInt32();
        int nameLength = r.ReadUInt16();
        string name = nameLength == 0xFFFF ? "#" + r.ReadUInt16() : Encoding.Unicode.GetString(r.ReadBytes(nameLength * 2));
        r.ReadUInt16();
        var parameters = new List<RpcParameter>();
        // The loop stops at the first batch flag, so only the first procedure of a batched RPC
        // request runs. SQL Server runs each procedure in turn.
        while (r.BaseStream.Position < body.Length && body[r.BaseStream.Position] is not (0x80 or 0xFF))
        {
            string parameterName = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
            bool isOutput = (r.ReadByte() & 0x01) != 0;
            var type = ReadTypeInfo(r);
            parameters.Add(new RpcParameter(parameterName, isOutput, type, ReadValue(r, type)));
        }

        List<ResultSet> results;
        try
        {
            results = this.procedures.Execute(name, parameters);
        }
        catch (Exception ex)
        {
            WriteError(w, ex.Message, name);
            WriteDone(w, 0xFE, 0x0002, 0, 0);
            return;
        }

        foreach (var result in results)
            WriteResultSet(w, result);
        // The return status is always 0, while SQL Server sends the procedure's RETURN value.
        w.Write((byte)0x79);
        w.Write(0);
        for (int i = 0; i < parameters.Count; i++)
        {
            var parameter = parameters[i];
            if (!parameter.IsOutput)
                continue;
            w.Write((byte)0xAC);
            w.Write((ushort)i);
            w.Write(BVarChar(parameter.Name));
            w.Write((byte)0x01);
            w.Write(0);
            w.Write((ushort)0x0001);
            w.Write(parameter.Type.Raw);
            WriteValue(w, parameter.Type, parameter.Value);
        }
        WriteDone(w, 0xFE, 0, 0, 0);
    }

    private static void WriteError(BinaryWriter w, string message, string procedure)
    {
        byte[] text = [.. BitConverter.GetBytes((ushort)message.Length), .. Encoding.Unicode.GetBytes(message)];
        byte[] server = BVarChar("stand-in"), proc = BVarChar(procedure);
        w.Write((byte)0xAA);
        w.Write((ushort)(4 + 1 + 1 + text.Length + server.Length + proc.Length + 4));
        // Every failure is sent as error 50000, state 1, severity 16, whatever went wrong. SQL
        // Server sends its own number for each kind of error.
        w.Write(50000);
        w.Write((byte)1);
        w.Write((byte)16);
        w.Write(text);
        w.Write(server);
        w.Write(proc);
        w.Write(1);
    }

    private static TypeInfo ReadTypeInfo(BinaryReader r)
    {
        long start = r.BaseStream.Position;
        byte type = r.ReadByte();
        int maxLength;
        switch (type)
        {
            case 0x26 or 0x68 or 0x6F or 0x6D:
                maxLength = r.ReadByte();
                break;
            case 0xA7 or 0xAF or 0xE7 or 0xEF:
                maxLength = r.ReadUInt16();
                r.ReadBytes(5);
                break;
            case 0xF3:
                return new TypeInfo(type, 0, []);
            default:
                // Parameters of other TDS types, such as decimal or varbinary, are refused here,
                // though SQL Server accepts them.
                throw new NotSupportedException($"TDS type 0x{type:X2} is not supported by the stand-in.");
        }
        long end = r.BaseStream.Position;
        r.BaseStream.Position = start;
        return new TypeInfo(type, maxLength, r.ReadBytes((int)(end - start)));
    }

    private static object? ReadValue(BinaryReader r, TypeInfo type)
    {
        switch (type.Type)
        {
            case 0xF3:
                return ReadTable(r);
            case 0xA7 or 0xAF or 0xE7 or 0xEF:
                byte[]? bytes;
                if (type.IsPlp)
                {
                    if (r.ReadUInt64() == ulong.MaxValue)
                        return null;
                    var data = new MemoryStream();
                    for (uint chunk = r.ReadUInt32(); chunk != 0; chunk = r.ReadUInt32())
                        data.Write(r.ReadBytes((int)chunk));
                    bytes = data.ToArray();
                }
                else
                {
                    ushort length = r.ReadUInt16();
                    bytes = length == 0xFFFF ? null : r.ReadBytes(length);
                }
                return bytes == null ? null : (type.IsUnicode ? Encoding.Unicode : Ansi).GetString(bytes);
            default:
                int size = r.ReadByte();
                return (type.Type, size) switch
                {
                    (_, 0) => null,
                    (0x26, 1) or (0x68, 1) => (object)(int)r.ReadByte(),
                    (0x26, 2) => (int)r.ReadInt16(),
                    (0x26, 4) => r.ReadInt32(),
                    (0x26, 8) => r.ReadInt64(),
                    (0x6F or 0x6D, 4) => new DateTime(1900, 1, 1).AddDays(r.ReadUInt16()).AddMinutes(r.ReadUInt16()),
                    _ => new DateTime(1900, 1, 1).AddDays(r.ReadInt32()).AddMilliseconds(Math.Round(r.ReadUInt32() * 10 / 3.0)),
                };
        }
    }

    private static List<object?[]> ReadTable(BinaryReader r)
    {
        for (int i = 0; i < 3; i++)
            r.ReadBytes(r.ReadByte() * 2);
        var columns = new List<TypeInfo>();
        ushort count = r.ReadUInt16();
        for (int i = 0; count != 0xFFFF && i < count; i++)
        {
            r.ReadUInt32();
            r.ReadUInt16();
            columns.Add(ReadTypeInfo(r));
            r.ReadBytes(r.ReadByte() * 2);
        }
        for (byte token = r.ReadByte(); token != 0; token = r.ReadByte())
            r.ReadBytes(r.ReadUInt16() * (token == 0x10 ? 3 : 2));
        var rows = new List<object?[]>();
        while (r.ReadByte() == 0x01)
            rows.Add(columns.Select(c => ReadValue(r, c)).ToArray());
        return rows;
    }

    /// <summary>
    /// Column types come from the column name's suffix, not from a schema: _Date gives datetime,
    /// and _Id (other than External_Id), _Count, _Sequence and _Level give int. Everything else
    /// gives nvarchar(max), while SQL Server sends each column's declared type.
    /// </summary>
    private static TypeInfo ColumnType(string column)
    {
        if (column.EndsWith("_Date"))
            return new TypeInfo(0x6F, 8, [0x6F, 8]);
        if (column != "External_Id" && (column.EndsWith("_Id") || column.EndsWith("_Count") || column.EndsWith("_Sequence") || column.EndsWith("_Level")))
            return new TypeInfo(0x26, 4, [0x26, 4]);
        return new TypeInfo(0xE7, 0xFFFF, [0xE7, 0xFF, 0xFF, .. Collation]);
    }

    private static void WriteResultSet(BinaryWriter w, ResultSet result)
    {
        var types = result.Columns.Select(ColumnType).ToArray();
        w.Write((byte)0x81);
        w.Write((ushort)result.Columns.Length);
        for (int i = 0; i < types.Length; i++)
        {
            w.Write(0);
            w.Write((ushort)0x0001);
            w.Write(types[i].Raw);
            w.Write(BVarChar(result.Columns[i]));
        }
        foreach (var row in result.Rows)
        {
            w.Write((byte)0xD1);
            for (int i = 0; i < types.Length; i++)
                WriteValue(w, types[i], row[i]);
        }
        WriteDone(w, 0xFF, 0x0011, 0xC1, result.Rows.Count);
    }

    private static void WriteValue(BinaryWriter w, TypeInfo type, object? value)
    {
        switch (type.Type)
        {
            case 0xA7 or 0xAF or 0xE7 or 0xEF:
                var bytes = value == null ? null : (type.IsUnicode ? Encoding.Unicode : Ansi).GetBytes(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture)!);
                if (!type.IsPlp)
                {
                    w.Write((ushort)(bytes?.Length ?? 0xFFFF));
                }
                else if (bytes == null)
                {
                    w.Write(ulong.MaxValue);
                    return;
                }
                else
                {
                    w.Write((ulong)bytes.Length);
                    if (bytes.Length > 0)
                        w.Write(bytes.Length);
                }
                if (bytes != null)
                    w.Write(bytes);
                if (type.IsPlp)
                    w.Write(0);
                return;
            case 0x6F:
                if (value == null)
                {
                    w.Write((byte)0);
                    return;
                }
                var date = value as DateTime? ?? DateTime.Parse(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture)!, System.Globalization.CultureInfo.InvariantCulture);
                var time = date - new DateTime(1900, 1, 1);
                w.Write((byte)8);
                w.Write((int)Math.Floor(time.TotalDays));
                w.Write((uint)Math.Round((date.TimeOfDay.TotalMilliseconds) * 3 / 10));
                return;
            default:
                if (value == null)
                {
                    w.Write((byte)0);
                    return;
                }
                long number = Convert.ToInt64(value);
                w.Write((byte)type.MaxLength);
                if (type.MaxLength == 1) w.Write((byte)number);
                else if (type.MaxLength == 2) w.Write((short)number);
                else if (type.MaxLength == 4) w.Write((int)number);
                else w.Write(number);
                return;
        }
    }
}
