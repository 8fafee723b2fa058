// Stand-in for SQL Server: speaks enough TDS for System.Data.SqlClient and EF6 on 127.0.0.1 and runs
// each statement, translated to SQLite's dialect, on a SQLite file. Not SQL Server; for tries and tests.
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

TdsServer.Start(args.Length > 0 ? int.Parse(args[0]) : 1433, args.Length > 1 ? args[1] : "northwind.db");
Thread.Sleep(Timeout.Infinite);

public static class TdsServer
{
    static readonly byte[] Collation = { 9, 4, 0xD0, 0, 0x34 };
    static readonly DateTime Epoch = new DateTime(1900, 1, 1);
    static readonly byte[] Descriptor = { 8, 1, 0, 0, 0, 0, 0, 0, 0 };
    static readonly Dictionary<char, byte[]> Info = new Dictionary<char, byte[]>
    {
        ['i'] = new byte[] { 0x26, 4 }, ['h'] = new byte[] { 0x26, 2 }, ['b'] = new byte[] { 0x68, 1 },
        ['r'] = new byte[] { 0x6D, 4 }, ['m'] = new byte[] { 0x6E, 8 },
        ['d'] = new byte[] { 0x6F, 8 }, ['x'] = new byte[] { 0xA5, 0xFF, 0xFF },
        ['s'] = new byte[] { 0xE7, 0xFF, 0xFF }.Concat(Collation).ToArray()
    };

    /// <summary>
    /// 在端口上监听，数据文件为新时按Northwind.sql建表
    /// </summary>
    public static TcpListener Start(int port, string file)
    {
        file = Path.GetFullPath(file);
        if (!File.Exists(file))
        {
            using (var db = Open(file))
            {
                Run(db, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Northwind.sql")), new List<(string, object)>(), new BinaryWriter(Stream.Null), 0xFD);
            }
        }
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        new Thread(() =>
        {
            try
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client, file)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
        }) { IsBackground = true }.Start();
        return listener;
    }

    static SqliteConnection Open(string file)
    {
        var db = new SqliteConnection("Data Source=:memory:;Pooling=False");
        db.Open();
        var cmd = new SqliteCommand("ATTACH DATABASE @f AS dbo", db);
        cmd.Parameters.AddWithValue("@f", file);
        cmd.ExecuteNonQuery();
        return db;
    }

    static void Serve(TcpClient client, string file)
    {
        using (client)
        using (var db = Open(file))
        {
            var stream = client.GetStream();
            try
            {
                while (true)
                {
                    byte[] p = Receive(stream, out int type);
                    var o = new MemoryStream();
                    var w = new BinaryWriter(o);
                    if (type == 0x12)
                    {
                        w.Write(new byte[] { 0, 0, 21, 0, 6, 1, 0, 27, 0, 1, 2, 0, 28, 0, 1, 4, 0, 29, 0, 1, 0xFF, 10, 50, 6, 0x40, 0, 0, 2, 0, 0 });
                    }
                    else if (type == 0x10)
                    {
                        // Accepts every login without reading the credentials or the requested
                        // database, and always reports Northwind as the current database, whereas
                        // SQL Server authenticates the login and uses the database that was asked
                        // for.
                        Token(w, 0xE3, new byte[] { 1 }, Text("Northwind"), Text("Northwind"));
                        Token(w, 0xE3, new byte[] { 7, 5 }, Collation, new byte[] { 0 });
                        Token(w, 0xE3, new byte[] { 4 }, Text("4096"), Text("4096"));
                        Token(w, 0xAD, new byte[] { 1, 0x73, 0x0B, 0, 3 }, Text("SqlServer"), new byte[] { 10, 50, 6, 0x40 });
                        Done(w, 0xFD, 0, 0);
                    }
                    else
                    {
                        int h = BitConverter.ToInt32(p, 0);
                        var r = new BinaryReader(new MemoryStream(p, h, p.Length - h));
                        if (type == 1)
                        {
                            Done(w, 0xFD, Run(db, Encoding.Unicode.GetString(p, h, p.Length - h), new List<(string, object)>(), w, 0xFD) ? 0 : 2, 0);
                        }
                        else if (type == 3)
                        {
                            // Skips the procedure name or ID, runs the first parameter as the
                            // statement, skips the second and binds the rest by name, so every RPC
                            // is handled as sp_executesql would handle it; SQL Server runs the
                            // procedure that is actually named.
                            int n = r.ReadUInt16();
                            r.ReadBytes(n == 0xFFFF ? 4 : n * 2 + 2);
                            var ps = new List<(string, object)>();
                            while (r.BaseStream.Position < r.BaseStream.Length)
                            {
                                string name = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
                                r.ReadByte();
                                ps.Add((name, Value(r)));
                            }
                            bool ok = Run(db, (string)ps[0].Item2, ps.Skip(2).ToList(), w, 0xFF);
                            w.Write((byte)0x79);
                            w.Write(0);
                            Done(w, 0xFE, ok ? 0 : 2, 0);
                        }
                        else
                        {
                            int request = r.ReadUInt16();
                            try
                            {
                                // Only the request type is read, so options that SQL Server
                                // honours, such as the isolation level of a begin, are ignored;
                                // any request other than begin or commit is run as a rollback.
                                new SqliteCommand(request == 5 ? "BEGIN" : request == 7 ? "COMMIT" : "ROLLBACK", db).ExecuteNonQuery();
                            }
                            catch (SqliteException) when (request == 8) { }
                            if (request == 5) Token(w, 0xE3, new byte[] { 8 }, Descriptor, new byte[] { 0 });
                            else Token(w, 0xE3, new byte[] { (byte)(request == 7 ? 9 : 10), 0 }, Descriptor);
                            Done(w, 0xFD, 0, 0);
                        }
                    }
                    Send(stream, o.ToArray());
                }
            }
            catch (IOException) { }
        }
    }

    static byte[] Receive(Stream stream, out int type)
    {
        var message = new MemoryStream();
        var header = new byte[8];
        do
        {
            stream.ReadExactly(header);
            type = header[0];
            var body = new byte[(header[2] << 8 | header[3]) - 8];
            stream.ReadExactly(body);
            message.Write(body);
        } while ((header[1] & 1) == 0);
        return message.ToArray();
    }

    static void Send(Stream stream, byte[] data)
    {
        for (int off = 0, id = 1; ; off += 4088, id++)
        {
            int n = Math.Min(4088, data.Length - off);
            bool last = off + n >= data.Length;
            stream.Write(new byte[] { 4, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, (byte)id, 0 });
            stream.Write(data, off, n);
            if (last) break;
        }
    }

    static byte[] Text(string s)
    {
        return new[] { (byte)s.Length }.Concat(Encoding.Unicode.GetBytes(s)).ToArray();
    }

    static void Token(BinaryWriter w, byte token, params byte[][] parts)
    {
        w.Write(token);
        w.Write((ushort)parts.Sum(b => b.Length));
        foreach (var b in parts) w.Write(b);
    }

    static void Done(BinaryWriter w, byte token, int status, long count)
    {
        w.Write(token);
        w.Write((ushort)status);
        w.Write((ushort)0);
        w.Write(count);
    }

    static object Value(BinaryReader r)
    {
        byte t = r.ReadByte();
        if (t == 0x6A || t == 0x6C)
        {
            r.ReadBytes(2);
            byte scale = r.ReadByte();
            int len = r.ReadByte();
            if (len == 0) return null;
            bool positive = r.ReadByte() == 1;
            var m = new byte[16];
            r.Read(m, 0, len - 1);
            return new decimal(BitConverter.ToInt32(m, 0), BitConverter.ToInt32(m, 4), BitConverter.ToInt32(m, 8), !positive, scale);
        }
        if (t == 0x26 || t == 0x68 || t == 0x6D || t == 0x2A)
        {
            int info = r.ReadByte();
            int n = r.ReadByte();
            if (n == 0) return null;
            var b = r.ReadBytes(n).Concat(new byte[8]).ToArray();
            if (t == 0x26) return n == 2 ? BitConverter.ToInt16(b) : n == 4 ? BitConverter.ToInt32(b) : BitConverter.ToInt64(b);
            if (t == 0x68) return b[0] != 0;
            if (t == 0x6D) return n == 4 ? BitConverter.ToSingle(b) : BitConverter.ToDouble(b);
            return DateTime.MinValue.AddDays(b[n - 3] | b[n - 2] << 8 | b[n - 1] << 16).AddTicks((BitConverter.ToInt64(b) & (1L << 8 * n - 24) - 1) * (long)Math.Pow(10, 7 - info));
        }
        int max = r.ReadUInt16();
        if (t != 0xA5) r.ReadBytes(5);
        byte[] data;
        if (max == 0xFFFF)
        {
            if (r.ReadUInt64() == ulong.MaxValue) return null;
            var chunks = new MemoryStream();
            for (int c; (c = r.ReadInt32()) != 0;) chunks.Write(r.ReadBytes(c));
            data = chunks.ToArray();
        }
        else
        {
            int len = r.ReadUInt16();
            if (len == 0xFFFF) return null;
            data = r.ReadBytes(len);
        }
        return t == 0xA5 ? data : Encoding.Unicode.GetString(data);
    }

    static string Translate(string s)
    {
        s = Regex.Replace(s, @"(?<![\w'])N'", "'");
        s = Regex.Replace(s, @"@@ROWCOUNT", "changes()", RegexOptions.IgnoreCase);
        s = Regex.Replace(s, @"scope_identity\(\)", "last_insert_rowid()", RegexOptions.IgnoreCase);
        s = Regex.Replace(s, @"\bint IDENTITY\(1,\s*1\)", "integer", RegexOptions.IgnoreCase);
        s = Regex.Replace(s, @"^\s*INSERT\s+(?!INTO\b)", "INSERT INTO ", RegexOptions.IgnoreCase);
        s = Regex.Replace(s, @"^\s*DELETE\s+(?!FROM\b)", "DELETE FROM ", RegexOptions.IgnoreCase);
        for (Match m; (m = Regex.Match(s, @"\bTOP\s*\(?\s*(\d+)\s*\)?", RegexOptions.IgnoreCase)).Success;)
        {
            int depth = 0, end = m.Index + m.Length;
            for (; end < s.Length && depth >= 0; end++) depth += s[end] == '(' ? 1 : s[end] == ')' ? -1 : 0;
            if (depth < 0) end--;
            s = s.Insert(end, " LIMIT " + m.Groups[1].Value).Remove(m.Index, m.Length);
        }
        return s;
    }

    static bool Run(SqliteConnection db, string sql, List<(string, object)> ps, BinaryWriter w, byte done)
    {
        foreach (string statement in Regex.Split(sql, @";(?=(?:[^']*'[^']*')*[^']*$)|\r?\n(?=SELECT\b)"))
        {
            if (string.IsNullOrWhiteSpace(statement)) continue;
            var o = new MemoryStream();
            var sw = new BinaryWriter(o);
            try
            {
                // Statements reach SQLite after only the regex rewrites in Translate, so T-SQL
                // outside those rewrites fails or runs with SQLite's meaning rather than SQL
                // Server's.
                var cmd = new SqliteCommand(Translate(statement), db);
                foreach (var (name, value) in ps) cmd.Parameters.AddWithValue(name, value ?? DBNull.Value);
                using (var reader = cmd.ExecuteReader())
                {
                    var types = Enumerable.Range(0, reader.FieldCount).Select(reader.GetDataTypeName).ToArray();
                    var rows = new List<object[]>();
                    while (reader.Read())
                    {
                        var row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(row);
                    }
                    if (reader.FieldCount > 0) Rows(sw, reader, types, rows, statement);
                    Done(sw, done, 0x11, reader.FieldCount > 0 ? rows.Count : Math.Max(reader.RecordsAffected, 0));
                }
            }
            catch (Exception ex)
            {
                byte[] message = Encoding.Unicode.GetBytes(ex.Message);
                // Every failure is sent with error number 50000, state 1, class 16 and SQLite's
                // own message, whereas SQL Server gives each error its own number and text.
                Token(w, 0xAA, BitConverter.GetBytes(50000), new byte[] { 1, 16 }, BitConverter.GetBytes((ushort)ex.Message.Length), message, Text(""), Text(""), BitConverter.GetBytes(1));
                return false;
            }
            w.Write(o.ToArray());
        }
        return true;
    }

    static void Rows(BinaryWriter w, SqliteDataReader reader, string[] types, List<object[]> rows, string statement)
    {
        var kinds = new char[reader.FieldCount];
        w.Write((byte)0x81);
        w.Write((ushort)kinds.Length);
        for (int i = 0; i < kinds.Length; i++)
        {
            string name = reader.GetName(i);
            string type = types[i].ToLowerInvariant();
            // Column types come from SQLite's declared type names, and anything not listed is sent
            // as text, so a column can reach the client with a type other than the one SQL Server
            // would report.
            kinds[i] = type == "int" || type == "integer" ? 'i' : type == "smallint" ? 'h' : type == "bit" ? 'b' : type == "real" ? 'r'
                : type == "money" ? 'm' : type == "datetime" ? 'd' : type == "image" || type == "blob" ? 'x' : 's';
            if (kinds[i] == 'i' && Regex.IsMatch(statement, @"as bit\)( END)? AS \[" + Regex.Escape(name) + @"\]", RegexOptions.IgnoreCase)) kinds[i] = 'b';
            w.Write(0);
            w.Write((ushort)1);
            w.Write(Info[kinds[i]]);
            w.Write(Text(name));
        }
        foreach (var row in rows)
        {
            w.Write((byte)0xD1);
            for (int i = 0; i < kinds.Length; i++)
            {
                object v = row[i];
                char k = kinds[i];
                if (v is DBNull)
                {
                    if (k == 's' || k == 'x') w.Write(ulong.MaxValue);
                    else w.Write((byte)0);
                    continue;
                }
                if (k != 's' && k != 'x') w.Write(Info[k][1]);
                if (k == 'i') w.Write(Convert.ToInt32(v));
                else if (k == 'h') w.Write(Convert.ToInt16(v));
                else if (k == 'b') w.Write(Convert.ToByte(v));
                else if (k == 'r') w.Write(Convert.ToSingle(v));
                else if (k == 'm')
                {
                    long money = (long)(Convert.ToDecimal(v, CultureInfo.InvariantCulture) * 10000);
                    w.Write((int)(money >> 32));
                    w.Write((int)money);
                }
                else if (k == 'd')
                {
                    var t = DateTime.Parse((string)v, CultureInfo.InvariantCulture);
                    w.Write((t.Date - Epoch).Days);
                    w.Write((int)(t.TimeOfDay.Ticks * 3 / 100000));
                }
                else
                {
                    byte[] b = v as byte[] ?? Encoding.Unicode.GetBytes(Convert.ToString(v, CultureInfo.InvariantCulture));
                    w.Write((ulong)b.Length);
                    if (b.Length > 0) w.Write(b.Length);
                    w.Write(b);
                    w.Write(0);
                }
            }
        }
    }
}
