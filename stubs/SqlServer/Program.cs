// Stand-in for SQL Server (runs and tests only): a TDS listener on 127.0.0.1 that speaks enough of the protocol
// for System.Data.SqlClient (pre-login without encryption, login, SQL batches, RPC, transaction manager requests,
// attention) and hands every command on to PostgreSQL through Npgsql after the T-SQL rewrite in Rewriter.cs.
// Settings: appsettings.json beside the program (Port, Postgres, PgDump, User, Password), or --port N --pg "connection string".
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

static class Program
{
    public static string PgConnectionString = "Host=127.0.0.1;Port=54330;Username=postgres;Database=erp;Pooling=false";
    public static string PgDump = "pg_dump";
    public static string User = "sa", Password = "sa";

    static int Main(string[] args)
    {
        System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
        int port = 14330;
        var settings = Path.Combine(AppContext.BaseDirectory, "appsettings.json");
        if (File.Exists(settings))
        {
            var root = JsonDocument.Parse(File.ReadAllText(settings)).RootElement;
            if (root.TryGetProperty("Port", out var p)) port = p.GetInt32();
            if (root.TryGetProperty("Postgres", out var c)) PgConnectionString = c.GetString();
            if (root.TryGetProperty("PgDump", out var d)) PgDump = d.GetString();
            if (root.TryGetProperty("User", out var u)) User = u.GetString();
            if (root.TryGetProperty("Password", out var w)) Password = w.GetString();
        }
        string load = null;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--load") load = args[i + 1];
            else if (args[i] == "--rewrite")
            {
                foreach (var statement in Rewriter.Split(File.ReadAllText(args[i + 1])))
                {
                    var step = Rewriter.Translate(statement, 0);
                    Console.WriteLine(step.Kind == "sql" ? step.Sql + ";" : "-- " + step.Kind + " " + step.A + " " + step.Sql + (step.Inner != null ? " → " + step.Inner.Kind + ": " + step.Inner.Sql : ""));
                }
                return 0;
            }
            else if (args[i] == "--port") port = int.Parse(args[i + 1]);
            else if (args[i] == "--pg") PgConnectionString = args[i + 1];
            else if (args[i] == "--pgdump") PgDump = args[i + 1];
        }
        if (load != null) return new Session(null, 0).Load(File.ReadAllText(load)) ? 0 : 1;
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port);
        int spid = 50;
        while (true)
        {
            var client = listener.AcceptTcpClient();
            client.NoDelay = true;
            var session = new Session(client, Interlocked.Increment(ref spid));
            new Thread(session.Run) { IsBackground = true }.Start();
        }
    }
}

/// <summary>TDS packet framing and token writing for one client connection.</summary>
partial class Session
{
    readonly TcpClient _client;
    readonly Stream _stream;
    readonly int _spid;
    int _packetSize = 4096;
    readonly MemoryStream _out = new MemoryStream();
    readonly BinaryWriter _w;
    static readonly byte[] Collation = { 0x15, 0x04, 0xD0, 0x00, 0x00 }; // Polish, case-insensitive

    public Session(TcpClient client, int spid)
    {
        _client = client;
        _stream = client?.GetStream();
        _spid = spid;
        _w = new BinaryWriter(_out, Encoding.Unicode);
    }

    public void Run()
    {
        try
        {
            while (true)
            {
                byte status;
                var type = ReadMessage(out status, out var payload);
                if (Environment.GetEnvironmentVariable("SQLSTANDIN_TRACE") != null) Console.Error.WriteLine("Session " + _spid + " request " + type + " " + (payload?.Length ?? -1));
                if (type < 0) break;
                try
                {
                    if (type == 6 && _attentionAcked) { _attentionAcked = false; continue; }
                    Handle(type, status, payload);
                }
                catch (IOException) { throw; }
                catch (AttentionException)
                {
                    _out.SetLength(0);
                    Done(0xFD, 0x20, 0, 0);
                }
                catch (Exception ex)
                {
                    _out.SetLength(0);
                    // Every failure of a request is reported as error 50000 at severity 16 with
                    // the exception's message. SQL Server sends the error's own number, state and
                    // severity instead.
                    Error(50000, ex.Message, 16);
                    Done(0xFD, 2, 0, 0);
                }
                Flush();
            }
        }
        catch (Exception ex) when (ex is IOException || ex is SocketException || ex is ObjectDisposedException) { Console.Error.WriteLine("Session " + _spid + " closed: " + ex.Message); }
        catch (Exception ex) { Console.Error.WriteLine("Session " + _spid + ": " + ex); }
        finally
        {
            ClosePg();
            _client.Close();
        }
    }

    /// <summary>Runs a T-SQL script (batches split on GO lines) through the rewrite, for start.sh.</summary>
    public bool Load(string script)
    {
        OpenPg();
        foreach (var batch in System.Text.RegularExpressions.Regex.Split(script, @"^\s*GO\s*$", System.Text.RegularExpressions.RegexOptions.Multiline | System.Text.RegularExpressions.RegexOptions.IgnoreCase))
        {
            if (!ExecText(batch, new List<Par>(), 0xFD)) { Console.Error.WriteLine("Error: " + LastError + "\n in batch: " + batch.Trim()); return false; }
            _out.SetLength(0);
        }
        ClosePg();
        return true;
    }

    void Handle(int type, byte status, byte[] payload)
    {
        switch (type)
        {
            case 18: PreLogin(); break;
            case 16: Login(new Rd(payload)); break;
            case 1: if ((status & 0x18) != 0) Reset((status & 0x10) != 0); Batch(payload); break;
            case 3: if ((status & 0x18) != 0) Reset((status & 0x10) != 0); Rpc(payload); break;
            case 14: if ((status & 0x18) != 0) Reset((status & 0x10) != 0); TransactionRequest(payload); break;
            case 6: Done(0xFD, 0x20, 0, 0); break;
            // Bulk load, SSPI and any other packet type stop at this error, where SQL Server would
            // handle them.
            default: throw new NotSupportedException("TDS packet type " + type + " is not supported by the stand-in");
        }
    }

    int ReadMessage(out byte status, out byte[] payload)
    {
        var body = new MemoryStream();
        var header = new byte[8];
        int type = -1;
        status = 0;
        while (true)
        {
            if (!ReadFull(header, 8)) { payload = null; return -1; }
            type = header[0];
            status = header[1];
            int len = (header[2] << 8) | header[3];
            var data = new byte[len - 8];
            if (!ReadFull(data, data.Length)) { payload = null; return -1; }
            body.Write(data, 0, data.Length);
            if ((status & 1) != 0) break;
        }
        payload = body.ToArray();
        return type;
    }

    bool ReadFull(byte[] buffer, int count)
    {
        int read = 0;
        while (read < count)
        {
            int n = _stream.Read(buffer, read, count - read);
            if (n <= 0) return false;
            read += n;
        }
        return true;
    }

    void Flush()
    {
        var data = _out.ToArray();
        _out.SetLength(0);
        int max = _packetSize - 8, offset = 0;
        byte packetId = 1;
        do
        {
            int n = Math.Min(max, data.Length - offset);
            bool last = offset + n >= data.Length;
            var packet = new byte[n + 8];
            packet[0] = 4;
            packet[1] = (byte)(last ? 1 : 0);
            packet[2] = (byte)((n + 8) >> 8);
            packet[3] = (byte)(n + 8);
            packet[4] = (byte)(_spid >> 8);
            packet[5] = (byte)_spid;
            packet[6] = packetId++;
            Buffer.BlockCopy(data, offset, packet, 8, n);
            _stream.Write(packet, 0, packet.Length);
            offset += n;
        } while (offset < data.Length);
        _stream.Flush();
    }

    /// <summary>
    /// Pre-login always says that encryption is not supported and MARS is off, so the session stays
    /// plain TDS. SQL Server can agree on TLS at this point.
    /// </summary>
    void PreLogin()
    {
        // VERSION, ENCRYPTION = not supported, INSTOPT, THREADID, MARS = off
        byte[][] options = { new byte[] { 13, 0, 0x0F, 0xA0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
        int offset = options.Length * 5 + 1;
        for (int i = 0; i < options.Length; i++)
        {
            _w.Write((byte)i);
            _w.Write((byte)(offset >> 8)); _w.Write((byte)offset);
            _w.Write((byte)(options[i].Length >> 8)); _w.Write((byte)options[i].Length);
            offset += options[i].Length;
        }
        _w.Write((byte)0xFF);
        foreach (var o in options) _w.Write(o);
    }

    string _database = "master";

    void Login(Rd r)
    {
        r.P = 8;
        int requested = r.I32();
        if (requested >= 512 && requested <= 32767) _packetSize = requested;
        // SQL Server's checks: user and password (the password's bytes are sent with their nibbles swapped and
        // XOR 0xA5), then the catalog; a login without one goes to the default database.
        r.P = 40;
        int userOffset = r.U16(), userLength = r.U16(), passwordOffset = r.U16(), passwordLength = r.U16();
        var user = Encoding.Unicode.GetString(r.B, userOffset, userLength * 2);
        var password = new byte[passwordLength * 2];
        for (int i = 0; i < password.Length; i++) { int b = r.B[passwordOffset + i] ^ 0xA5; password[i] = (byte)((b << 4 | b >> 4) & 0xFF); }
        // Only the one user and password from the settings is accepted, with the user name
        // compared without case. SQL Server checks any of its logins and also offers Windows
        // authentication.
        if (!user.Equals(Program.User, StringComparison.OrdinalIgnoreCase) || Encoding.Unicode.GetString(password) != Program.Password) Refuse(user);
        r.P = 68;
        int dbOffset = r.U16(), dbLength = r.U16();
        if (dbLength > 0) _database = Encoding.Unicode.GetString(r.B, dbOffset, dbLength * 2);
        OpenPg();
        if (dbLength > 0)
        {
            var name = PgDatabase(_database);
            if (name == null)
            {
                Error(4060, "Cannot open database \"" + _database + "\" requested by the login. The login failed.", 11);
                Refuse(user);
            }
            if (name != _pg.Database) _pg.ChangeDatabase(name);
        }
        EnvChange(1, _database, "master");
        EnvChange(2, "us_english", "");
        _w.Write((byte)0xE3); _w.Write((ushort)8); _w.Write((byte)7); _w.Write((byte)5); _w.Write(Collation); _w.Write((byte)0);
        Info(5701, "Changed database context to '" + _database + "'.");
        var prog = "Microsoft SQL Server";
        // The LOGINACK reports the same fixed TDS and server version to every client. SQL Server
        // answers with the TDS version it agrees on with that client.
        _w.Write((byte)0xAD); _w.Write((ushort)(1 + 4 + 1 + prog.Length * 2 + 4));
        _w.Write((byte)1); _w.Write(new byte[] { 0x74, 0, 0, 4 });
        BVarChar(prog); _w.Write(new byte[] { 13, 0, 0x0F, 0xA0 });
        EnvChange(4, _packetSize.ToString(), _packetSize.ToString());
        Done(0xFD, 0, 0, 0);
    }

    /// <summary>A refused login as SQL Server sends it (error 18456 after any other error), then the connection ends.</summary>
    void Refuse(string user)
    {
        Error(18456, "Login failed for user '" + user + "'.", 14);
        Done(0xFD, 2, 0, 0);
        Flush();
        throw new IOException("login refused");
    }

    // ---- token writers ----
    void BVarChar(string s) { s ??= ""; _w.Write((byte)s.Length); _w.Write(Encoding.Unicode.GetBytes(s)); }
    void USVarChar(string s) { s ??= ""; _w.Write((ushort)s.Length); _w.Write(Encoding.Unicode.GetBytes(s)); }

    void EnvChange(byte type, string newValue, string oldValue)
    {
        _w.Write((byte)0xE3);
        _w.Write((ushort)(3 + 2 * (newValue.Length + oldValue.Length)));
        _w.Write(type); BVarChar(newValue); BVarChar(oldValue);
    }

    void EnvChangeBytes(byte type, byte[] newValue, byte[] oldValue)
    {
        _w.Write((byte)0xE3);
        _w.Write((ushort)(3 + newValue.Length + oldValue.Length));
        _w.Write(type);
        _w.Write((byte)newValue.Length); _w.Write(newValue);
        _w.Write((byte)oldValue.Length); _w.Write(oldValue);
    }

    void Done(byte token, ushort status, ushort curCmd, long count)
    {
        _w.Write(token); _w.Write(status); _w.Write(curCmd); _w.Write(count);
    }

    void Message(byte token, int number, string text, byte severity)
    {
        text ??= "";
        if (text.Length > 4000) text = text.Substring(0, 4000);
        var server = "SQLSTANDIN";
        _w.Write(token);
        _w.Write((ushort)(4 + 1 + 1 + 2 + text.Length * 2 + 1 + server.Length * 2 + 1 + 4));
        _w.Write(number); _w.Write((byte)1); _w.Write(severity);
        USVarChar(text); BVarChar(server); BVarChar(""); _w.Write(1);
    }

    void Error(int number, string text, byte severity) => Message(0xAA, number, text, severity);
    void Info(int number, string text) => Message(0xAB, number, text, 0);
}

/// <summary>Little-endian reader over a request payload.</summary>
class Rd
{
    public byte[] B;
    public int P;
    public Rd(byte[] b) { B = b; }
    public bool More => P < B.Length;
    public byte U8() => B[P++];
    public ushort U16() { var v = BitConverter.ToUInt16(B, P); P += 2; return v; }
    public int I32() { var v = BitConverter.ToInt32(B, P); P += 4; return v; }
    public uint U32() { var v = BitConverter.ToUInt32(B, P); P += 4; return v; }
    public long I64() { var v = BitConverter.ToInt64(B, P); P += 8; return v; }
    public byte[] Bytes(int n) { var v = new byte[n]; Buffer.BlockCopy(B, P, v, 0, n); P += n; return v; }
    public string Uni(int chars) { var s = Encoding.Unicode.GetString(B, P, chars * 2); P += chars * 2; return s; }
    public void SkipAllHeaders() { if (B.Length >= 4) { int total = BitConverter.ToInt32(B, 0); if (total >= 4 && total <= B.Length) P = total; } }

    public byte[] Plp()
    {
        ulong total = BitConverter.ToUInt64(B, P); P += 8;
        if (total == ulong.MaxValue) return null;
        var ms = new MemoryStream();
        while (true)
        {
            int n = I32();
            if (n == 0) break;
            ms.Write(B, P, n); P += n;
        }
        return ms.ToArray();
    }
}
