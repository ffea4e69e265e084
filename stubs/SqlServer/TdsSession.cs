// Stands in for the network side of a SQL Server: one client connection speaking TDS 7.4 as far
// as System.Data.SqlClient needs it: PRELOGIN (no encryption), LOGIN7, SQL batches, RPC
// (sp_executesql and stored procedures by name), ATTENTION and transaction manager requests (a
// pooled connection leaving a transaction; answered with DONE, there are no transactions). Replies
// are COLMETADATA/ROW/DONE tokens of the types varchar, nvarchar, tinyint, int, bigint and
// datetime, or ERROR.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace Solmeren.Stubs.SqlServer
{
    /// <summary>
    /// Serves one client connection. It reads each TDS message, which may span several packets, and
    /// builds the whole reply as tokens in memory. It then sends that reply split into packets of
    /// the size set at login. Batches and RPCs run one at a time on the shared StandInDatabase, and
    /// each answer is finished before the next message is read.
    /// </summary>
    public sealed class TdsSession
    {
        const byte SqlBatch = 0x01, Rpc = 0x03, Reply = 0x04, Attention = 0x06, TransactionManager = 0x0E, Login7 = 0x10, PreLogin = 0x12;
        const byte BigVarChar = 0xA7, NVarChar = 0xE7, BigVarBinary = 0xA5, IntN = 0x26, BitN = 0x68, FltN = 0x6D, DateTimeN = 0x6F;
        const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;
        const ushort ProcSpExecuteSql = 10;

        /// <summary>Latin1_General_CI_AS: LCID 0x0409, code page 1252.</summary>
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        static readonly Encoding VarCharEncoding = Encoding.GetEncoding(1252);
        static readonly DateTime SqlEpoch = new DateTime(1900, 1, 1);

        readonly NetworkStream stream;
        readonly StandInDatabase database;

        /// <summary>The packet size the client asks for in LOGIN7, as a SQL Server grants it.</summary>
        int packetSize = 4096;

        public TdsSession(TcpClient client, StandInDatabase database)
        {
            stream = client.GetStream();
            this.database = database;
        }

        /// <summary>Serves the connection's messages until the client closes or drops it.</summary>
        public void Run()
        {
            try
            {
                Serve();
            }
            catch (IOException)
            {
            }
        }

        void Serve()
        {
            using (stream)
            {
                byte type;
                byte[] message;
                while ((message = ReadMessage(out type)) != null)
                {
                    var reply = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
                    switch (type)
                    {
                        case PreLogin: WritePreLogin(reply); break;
                        // Any login is accepted without checking credentials, and the packet size
                        // the client asks for is granted as sent. SQL Server checks the login and
                        // keeps the size within its own limits.
                        case Login7: packetSize = BitConverter.ToInt32(message, 8); WriteLoginAck(reply, packetSize); break;
                        case SqlBatch:
                        case Rpc: Execute(type, message, reply); break;
                        // Nothing is cancelled here, because the previous request has already run
                        // to completion before this message is read. Only the acknowledging DONE
                        // is sent.
                        case Attention: WriteDone(reply, 0xFD, DoneAttention, 0); break;
                        case TransactionManager: WriteDone(reply, 0xFD, 0, 0); break;
                        default: WriteError(reply, "Unsupported TDS message type " + type + "."); WriteDone(reply, 0xFD, DoneError, 0); break;
                    }
                    Send(((MemoryStream)reply.BaseStream).ToArray());
                }
            }
        }

        byte[] ReadMessage(out byte type)
        {
            type = 0;
            var message = new MemoryStream();
            var header = new byte[8];
            while (true)
            {
                if (!ReadFully(header, 8))
                {
                    return null;
                }
                type = header[0];
                var body = new byte[((header[2] << 8) | header[3]) - 8];
                if (!ReadFully(body, body.Length))
                {
                    return null;
                }
                message.Write(body, 0, body.Length);
                if ((header[1] & 0x01) != 0)
                {
                    return message.ToArray();
                }
            }
        }

        bool ReadFully(byte[] buffer, int count)
        {
            for (int read = 0, n; read < count; read += n)
            {
                if ((n = stream.Read(buffer, read, count - read)) == 0)
                {
                    return false;
                }
            }
            return true;
        }

        void Send(byte[] payload)
        {
            byte packetId = 1;
            int offset = 0;
            do
            {
                int length = Math.Min(packetSize - 8, payload.Length - offset);
                bool last = offset + length == payload.Length;
                var packet = new byte[length + 8];
                packet[0] = Reply;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)(packet.Length >> 8);
                packet[3] = (byte)packet.Length;
                packet[6] = packetId++;
                Buffer.BlockCopy(payload, offset, packet, 8, length);
                stream.Write(packet, 0, packet.Length);
                offset += length;
            }
            while (offset < payload.Length);
        }

        /// <summary>VERSION, ENCRYPTION = not supported, INSTOPT, MARS off.</summary>
        static void WritePreLogin(BinaryWriter w)
        {
            byte[][] options = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[] { 0 } };
            byte[] tokens = { 0x00, 0x01, 0x02, 0x04 };
            int offset = options.Length * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                w.Write(tokens[i]);
                WriteBigEndian(w, offset);
                WriteBigEndian(w, options[i].Length);
                offset += options[i].Length;
            }
            w.Write((byte)0xFF);
            foreach (byte[] option in options)
            {
                w.Write(option);
            }
        }

        static void WriteBigEndian(BinaryWriter w, int value)
        {
            w.Write((byte)(value >> 8));
            w.Write((byte)value);
        }

        static void WriteLoginAck(BinaryWriter w, int packetSize)
        {
            // The database is always reported as master and the collation as Latin1_General_CI_AS,
            // whatever the login asked for. SQL Server reports the login's database and its own
            // collation.
            WriteEnvChange(w, 1, Encoding.Unicode.GetBytes("master"), true);
            WriteEnvChange(w, 7, Collation, false);
            WriteEnvChange(w, 4, Encoding.Unicode.GetBytes(packetSize.ToString()), true);
            const string program = "SqlServer stand-in";
            w.Write((byte)0xAD);
            w.Write((ushort)(1 + 4 + 1 + program.Length * 2 + 4));
            w.Write((byte)1);
            // TDS 7.4 is acknowledged whatever version the client offered.
            w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            w.Write((byte)program.Length);
            w.Write(Encoding.Unicode.GetBytes(program));
            w.Write(new byte[] { 15, 0, 0x07, 0xD0 });
            WriteDone(w, 0xFD, 0, 0);
        }

        /// <summary>ENVCHANGE with a new value (B_VARCHAR of text or B_VARBYTE) and an empty old one.</summary>
        static void WriteEnvChange(BinaryWriter w, byte kind, byte[] value, bool text)
        {
            w.Write((byte)0xE3);
            w.Write((ushort)(1 + 1 + value.Length + 1));
            w.Write(kind);
            w.Write((byte)(text ? value.Length / 2 : value.Length));
            w.Write(value);
            w.Write((byte)0);
        }

        static void WriteDone(BinaryWriter w, byte token, ushort status, long count)
        {
            w.Write(token);
            w.Write(status);
            w.Write((ushort)0);
            w.Write(count);
        }

        static void WriteError(BinaryWriter w, string message)
        {
            const string server = "127.0.0.1";
            w.Write((byte)0xAA);
            w.Write((ushort)(4 + 1 + 1 + 2 + message.Length * 2 + 1 + server.Length * 2 + 1 + 4));
            w.Write(50000);
            w.Write((byte)1);
            w.Write((byte)16);
            w.Write((ushort)message.Length);
            w.Write(Encoding.Unicode.GetBytes(message));
            w.Write((byte)server.Length);
            w.Write(Encoding.Unicode.GetBytes(server));
            w.Write((byte)0);
            w.Write(0);
        }

        /// <summary>Runs a batch or an RPC and writes its results, or the error it raised.</summary>
        void Execute(byte type, byte[] message, BinaryWriter w)
        {
            var r = new BinaryReader(new MemoryStream(message), Encoding.Unicode);
            r.ReadBytes(r.ReadInt32() - 4); // ALL_HEADERS
            byte doneToken = type == Rpc ? (byte)0xFF : (byte)0xFD;
            try
            {
                BatchResult result;
                if (type == SqlBatch)
                {
                    result = database.Execute(Encoding.Unicode.GetString(r.ReadBytes(message.Length - (int)r.BaseStream.Position)), null);
                }
                else
                {
                    ushort nameLength = r.ReadUInt16();
                    string procedure = nameLength == 0xFFFF ? null : Encoding.Unicode.GetString(r.ReadBytes(nameLength * 2));
                    ushort procedureId = nameLength == 0xFFFF ? r.ReadUInt16() : (ushort)0;
                    r.ReadUInt16(); // option flags
                    var parameters = new List<KeyValuePair<string, object>>();
                    while (r.BaseStream.Position < r.BaseStream.Length)
                    {
                        string name = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
                        r.ReadByte(); // status
                        parameters.Add(new KeyValuePair<string, object>(name, ReadValue(r)));
                    }
                    if (procedure == null && procedureId != ProcSpExecuteSql)
                    {
                        throw new InvalidOperationException("Unsupported system procedure " + procedureId + ".");
                    }
                    var named = new Dictionary<string, object>();
                    // sp_executesql: @stmt, @params (the declarations), then the declared parameters.
                    for (int i = procedure == null ? 2 : 0; i < parameters.Count; i++)
                    {
                        named[parameters[i].Key] = parameters[i].Value;
                    }
                    result = procedure == null
                        ? database.Execute((string)parameters[0].Value, named)
                        : database.Call(procedure, named);
                }
                foreach (ResultSet set in result.Sets)
                {
                    WriteResultSet(w, set);
                    WriteDone(w, doneToken, DoneMore | DoneCount, set.Rows.Count);
                }
                if (type == Rpc)
                {
                    w.Write((byte)0x79); // RETURNSTATUS
                    // The return status is always 0, whatever the procedure body did.
                    w.Write(0);
                    WriteDone(w, 0xFE, DoneCount, result.RecordsAffected);
                }
                else
                {
                    WriteDone(w, 0xFD, DoneCount, result.RecordsAffected);
                }
            }
            catch (Exception e)
            {
                WriteError(w, e.Message);
                WriteDone(w, type == Rpc ? (byte)0xFE : (byte)0xFD, DoneError, 0);
            }
        }

        /// <summary>Reads a parameter's TYPE_INFO and value.</summary>
        static object ReadValue(BinaryReader r)
        {
            byte type = r.ReadByte();
            switch (type)
            {
                case NVarChar:
                case BigVarChar:
                case BigVarBinary:
                    ushort maxLength = r.ReadUInt16();
                    if (type != BigVarBinary)
                    {
                        r.ReadBytes(5); // collation
                    }
                    byte[] data = maxLength == 0xFFFF ? ReadPlp(r) : ReadShortBytes(r);
                    return data == null ? null
                        : type == NVarChar ? Encoding.Unicode.GetString(data)
                        : type == BigVarChar ? VarCharEncoding.GetString(data)
                        : (object)data;
                case IntN:
                case BitN:
                case FltN:
                case DateTimeN:
                    r.ReadByte(); // maximum length
                    byte length = r.ReadByte();
                    if (length == 0)
                    {
                        return null;
                    }
                    if (type == DateTimeN)
                    {
                        return SqlEpoch.AddDays(r.ReadInt32()).AddTicks(r.ReadUInt32() * TimeSpan.TicksPerSecond / 300);
                    }
                    if (type == FltN)
                    {
                        return length == 4 ? r.ReadSingle() : r.ReadDouble();
                    }
                    return length == 1 ? r.ReadByte() : length == 2 ? r.ReadInt16() : length == 4 ? r.ReadInt32() : r.ReadInt64();
                default:
                    throw new NotSupportedException("Unsupported parameter type 0x" + type.ToString("X2") + ".");
            }
        }

        static byte[] ReadShortBytes(BinaryReader r)
        {
            ushort length = r.ReadUInt16();
            return length == 0xFFFF ? null : r.ReadBytes(length);
        }

        /// <summary>A partially length-prefixed value: total length, then chunks up to a zero-length one.</summary>
        static byte[] ReadPlp(BinaryReader r)
        {
            if (r.ReadUInt64() == ulong.MaxValue)
            {
                return null;
            }
            var data = new MemoryStream();
            for (int chunk; (chunk = r.ReadInt32()) != 0;)
            {
                data.Write(r.ReadBytes(chunk), 0, chunk);
            }
            return data.ToArray();
        }

        /// <summary>The TDS type a column is sent as, from its declared type, else from its first value.</summary>
        static byte ColumnType(ResultSet set, int column, out byte size)
        {
            string declared = (set.Types[column] ?? string.Empty).ToLowerInvariant();
            int paren = declared.IndexOf('(');
            declared = (paren < 0 ? declared : declared.Substring(0, paren)).Trim();
            size = 8;
            switch (declared)
            {
                case "varchar": case "char": case "text": return BigVarChar;
                case "tinyint": size = 1; return IntN;
                case "int": size = 4; return IntN;
                case "bigint": return IntN;
                case "datetime": return DateTimeN;
            }
            // A column whose declared type is not listed above and whose first non-null value is
            // not an integer is sent as nvarchar(max). So reals, blobs and untyped columns reach
            // the client as text, unlike SQL Server, which sends each column's real type.
            foreach (object[] row in set.Rows)
            {
                if (row[column] != null)
                {
                    return row[column] is long || row[column] is int ? IntN : NVarChar;
                }
            }
            return NVarChar;
        }

        static void WriteResultSet(BinaryWriter w, ResultSet set)
        {
            var types = new byte[set.Names.Count];
            var sizes = new byte[types.Length];
            w.Write((byte)0x81); // COLMETADATA
            w.Write((ushort)types.Length);
            for (int i = 0; i < types.Length; i++)
            {
                types[i] = ColumnType(set, i, out sizes[i]);
                w.Write(0); // user type
                w.Write((ushort)0x0001); // nullable
                w.Write(types[i]);
                if (types[i] == BigVarChar || types[i] == NVarChar)
                {
                    w.Write(types[i] == BigVarChar ? (ushort)8000 : (ushort)0xFFFF);
                    w.Write(Collation);
                }
                else
                {
                    w.Write(sizes[i]);
                }
                w.Write((byte)set.Names[i].Length);
                w.Write(Encoding.Unicode.GetBytes(set.Names[i]));
            }
            foreach (object[] row in set.Rows)
            {
                w.Write((byte)0xD1); // ROW
                for (int i = 0; i < types.Length; i++)
                {
                    WriteValue(w, types[i], sizes[i], row[i]);
                }
            }
        }

        static void WriteValue(BinaryWriter w, byte type, byte size, object value)
        {
            if (type == BigVarChar)
            {
                byte[] data = value == null ? null : VarCharEncoding.GetBytes(Convert.ToString(value));
                w.Write(data == null ? (ushort)0xFFFF : (ushort)data.Length);
                w.Write(data ?? new byte[0]);
            }
            else if (type == NVarChar)
            {
                if (value == null)
                {
                    w.Write(ulong.MaxValue);
                    return;
                }
                byte[] data = Encoding.Unicode.GetBytes(Convert.ToString(value));
                w.Write((ulong)data.Length);
                if (data.Length != 0)
                {
                    w.Write(data.Length);
                    w.Write(data);
                }
                w.Write(0);
            }
            else if (value == null)
            {
                w.Write((byte)0);
            }
            else if (type == DateTimeN)
            {
                DateTime time = value is DateTime ? (DateTime)value : DateTime.Parse(Convert.ToString(value), System.Globalization.CultureInfo.InvariantCulture);
                w.Write((byte)8);
                w.Write((int)(time.Date - SqlEpoch).TotalDays);
                w.Write((uint)(time.TimeOfDay.Ticks * 300 / TimeSpan.TicksPerSecond));
            }
            else
            {
                long number = Convert.ToInt64(value);
                w.Write(size);
                if (size == 1) w.Write((byte)number);
                else if (size == 4) w.Write((int)number);
                else w.Write(number);
            }
        }
    }
}
