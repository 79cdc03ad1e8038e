// Stand-in for SQL Server: runs the requests of one TDS session on its own PostgreSQL connection (Npgsql) and
// writes the answers as TDS tokens; emulates the system procedures the project calls.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Numerics;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Npgsql;
using NpgsqlTypes;

/// <summary>
/// Runs a TDS session's batches, RPC calls and transaction requests on a PostgreSQL connection
/// through Npgsql rather than a SQL Server engine. PostgreSQL errors are mapped to SQL Server error
/// numbers, and results are encoded as TDS tokens. The system procedures handled here are imitated
/// with PostgreSQL features and differ from SQL Server's in the places noted below.
/// </summary>
enum Kind { Bit, I1, I2, I4, I8, F4, F8, Dec, Str, StrMax, Bin, BinMax, Dt, Guid }

class Col { public Kind K; public byte Prec = 38, Scale; public string Name; }

class Par
{
    public string Name; public object Value; public NpgsqlDbType Db; public Col Type; public bool Output; public int Ordinal;
    public string Key => (Name ?? "").TrimStart('@').ToLowerInvariant();
}

class AttentionException : Exception { }

sealed class Stopper : IDisposable { public volatile bool Stopped; public void Dispose() => Stopped = true; }

class SqlError : Exception { public int Number; public SqlError(int number, string message) : base(message) { Number = number; } }

partial class Session
{
    NpgsqlConnection _pg;
    bool _nocount;
    int _tranCount;
    long _tranId;
    static readonly DateTime Base1900 = new DateTime(1900, 1, 1);

    void OpenPg() { _pg = new NpgsqlConnection(Program.PgConnectionString); _pg.Open(); }
    void ClosePg() { try { _pg?.Dispose(); } catch { } }

    void Reset(bool keepTransaction)
    {
        if (!keepTransaction && _tranCount > 0) { Pg("ROLLBACK"); _tranCount = 0; }
        _nocount = false;
        EnvChangeBytes(18, new byte[0], new byte[0]);
    }

    void Pg(string sql) { using var c = new NpgsqlCommand(sql, _pg); c.ExecuteNonQuery(); }
    object PgScalar(string sql, params object[] values)
    {
        using var c = new NpgsqlCommand(sql, _pg);
        for (int i = 0; i < values.Length; i++) c.Parameters.AddWithValue("p" + i, values[i] ?? DBNull.Value);
        return c.ExecuteScalar();
    }

    byte[] TranBytes => BitConverter.GetBytes(_tranId);

    void BeginTran(string isolation)
    {
        if (_tranCount++ > 0) return;
        Pg("BEGIN" + (isolation == null ? "" : " ISOLATION LEVEL " + isolation));
        _tranId++;
        EnvChangeBytes(8, TranBytes, new byte[0]);
    }

    void EndTran(bool commit, bool all)
    {
        if (_tranCount == 0) throw new SqlError(3902, "The " + (commit ? "COMMIT" : "ROLLBACK") + " TRANSACTION request has no corresponding BEGIN TRANSACTION.");
        if (commit && !all && --_tranCount > 0) return;
        _tranCount = 0;
        Pg(commit ? "COMMIT" : "ROLLBACK");
        EnvChangeBytes((byte)(commit ? 9 : 10), new byte[0], TranBytes);
    }

    void TransactionRequest(byte[] payload)
    {
        var r = new Rd(payload);
        r.SkipAllHeaders();
        int type = r.U16();
        // In TDS, isolation level 5 is SNAPSHOT; here it starts a PostgreSQL REPEATABLE READ
        // transaction.
        string[] levels = { null, "READ UNCOMMITTED", "READ COMMITTED", "REPEATABLE READ", "SERIALIZABLE", "REPEATABLE READ" };
        try
        {
            switch (type)
            {
                case 5: { int iso = r.U8(); BeginTran(iso < levels.Length ? levels[iso] : null); break; }
                case 7: { EndTran(true, true); if (r.More) { r.Uni(r.U8() / 2); if (r.More && (r.U8() & 1) != 0) BeginTran(null); } break; }
                case 8:
                    {
                        var name = r.More ? r.Uni(r.U8() / 2) : "";
                        if (name.Length > 0) Pg("ROLLBACK TO SAVEPOINT " + Ident(name));
                        else { EndTran(false, true); if (r.More && (r.U8() & 1) != 0) BeginTran(null); }
                        break;
                    }
                case 9: Pg("SAVEPOINT " + Ident(r.Uni(r.U8() / 2))); break;
                // Transaction request types other than begin, commit, rollback and save, such as
                // the distributed-transaction requests, fail here with error 8525, whereas SQL
                // Server handles them.
                default: throw new SqlError(8525, "Distributed transactions are not supported by the stand-in.");
            }
            Done(0xFD, 0, 0, 0);
        }
        catch (Exception ex) { WriteError(ex); Done(0xFD, 2, 0, 0); }
    }

    static string Ident(string name) => "\"" + name.ToLowerInvariant().Replace("\"", "") + "\"";

    void WriteError(Exception ex)
    {
        // SQLSTATEs outside the table below become error 50000, and every error goes out with
        // severity 16, whereas SQL Server sends each error's own number and severity.
        int number = 50000;
        if (ex is SqlError se) number = se.Number;
        else if (ex is PostgresException pe)
            number = pe.SqlState switch { "23505" => 2627, "42P01" => 208, "42703" => 207, "42601" => 102, "23503" => 547, "23502" => 515, "40P01" => 1205, "42883" => 2812, _ => 50000 };
        var text = ex is PostgresException pm ? pm.MessageText : ex.Message;
        LastError = text;
        Error(number, text, 16);
    }

    public string LastError;

    // ---- SQL batch ----
    void Batch(byte[] payload)
    {
        var r = new Rd(payload);
        r.SkipAllHeaders();
        var sql = Encoding.Unicode.GetString(payload, r.P, payload.Length - r.P);
        bool ok = ExecText(sql, new List<Par>(), 0xFD);
        Done(0xFD, (ushort)(ok ? 0 : 2), 0, 0);
    }

    /// <summary>Runs each statement of a T-SQL text; false after the first error (which is written).</summary>
    bool ExecText(string sql, List<Par> pars, byte doneToken)
    {
        Rewriter.Database = _database;
        if (sql.TrimStart().StartsWith("--pg"))
        {
            try { RunSql(sql, pars, doneToken, null); return true; }
            catch (Exception ex) when (!(ex is System.IO.IOException || ex is AttentionException)) { WriteError(ex); Done(doneToken, 3, 0, 0); return false; }
        }
        foreach (var tokens in Rewriter.Split(sql))
        {
            try { ExecStep(Rewriter.Translate(tokens, _tranCount), pars, doneToken); }
            catch (Exception ex) when (!(ex is System.IO.IOException || ex is AttentionException))
            {
                WriteError(ex);
                Done(doneToken, 2 | 1, 0, 0);
                return false;
            }
        }
        return true;
    }

    void ExecStep(Step s, List<Par> pars, byte doneToken)
    {
        switch (s.Kind)
        {
            case "nop": return;
            case "nocount": _nocount = s.A == "on"; return;
            case "begin": BeginTran(null); break;
            case "commit": EndTran(true, false); break;
            case "rollback": if (s.A != null && _savepoints.Contains(s.A)) Pg("ROLLBACK TO SAVEPOINT " + Ident(s.A)); else EndTran(false, true); break;
            case "save": Pg("SAVEPOINT " + Ident(s.A)); _savepoints.Add(s.A); break;
            case "error": throw new SqlError(50000, s.A);
            case "backup": Backup(Arg(s.A, pars), Arg(s.Sql, pars)); break;
            case "if":
                var cond = RunScalar(s.Sql, pars);
                if (cond is bool b && b) ExecStep(s.Inner, pars, doneToken);
                return;
            case "exec": CallProc(s.A, s.Args.Select(a => new Par { Name = a.Key, Value = ArgValue(a.Value, pars) }).ToList(), s.Sql, pars, doneToken); return;
            default: RunSql(s.Sql, pars, doneToken, null); return;
        }
        Done(doneToken, 1, 0, 0);
    }

    readonly HashSet<string> _savepoints = new HashSet<string>();

    /// <summary>Value of an EXEC argument for the emulated routines: a string literal, a number or a parameter.</summary>
    static object ArgValue(string expr, List<Par> pars)
    {
        if (expr.StartsWith("'")) return expr.Substring(1);
        if (expr.StartsWith("@")) return pars.FirstOrDefault(p => p.Key == expr.Substring(1).ToLowerInvariant())?.Value;
        return expr.Equals("NULL", StringComparison.OrdinalIgnoreCase) ? null : expr;
    }

    object RunScalar(string sql, List<Par> pars)
    {
        using var c = Command(sql, pars);
        return c.ExecuteScalar();
    }

    NpgsqlCommand Command(string sql, List<Par> pars)
    {
        var c = new NpgsqlCommand(sql, _pg) { CommandTimeout = 0 };
        if (pars.Count == 0) return c;
        foreach (Match m in Regex.Matches(sql, @"(?<![@\w])@(\w+)"))
        {
            var key = m.Groups[1].Value.ToLowerInvariant();
            if (c.Parameters.Contains(key)) continue;
            var p = pars.FirstOrDefault(x => x.Key == key);
            if (p == null) throw new SqlError(137, "Must declare the scalar variable \"@" + m.Groups[1].Value + "\".");
            c.Parameters.Add(new NpgsqlParameter(key, p.Db) { Value = p.Value ?? DBNull.Value });
        }
        return c;
    }

    /// <summary>Runs one PostgreSQL statement, inside a savepoint when a transaction is open (SQL Server keeps
    /// the transaction usable after a failed statement), and writes its result sets and row count.</summary>
    void RunSql(string sql, List<Par> pars, byte doneToken, List<Par> outputs, List<string> cursors = null)
    {
        bool savepoint = _tranCount > 0;
        if (savepoint) Pg("SAVEPOINT tds_statement");
        try
        {
            using (var c = Command(sql, pars))
            using (WatchAttention(c))
            using (var rd = c.ExecuteReader())
            {
                bool any = false;
                do
                {
                    if (rd.FieldCount == 0) continue;
                    var rows = new List<object[]>();
                    while (rd.Read()) { var v = new object[rd.FieldCount]; rd.GetValues(v); rows.Add(v); }
                    if (Enumerable.Range(0, rd.FieldCount).Any(i => rd.GetDataTypeName(i) == "void")) continue;
                    if (cursors != null && rd.FieldCount == 1 && rd.GetDataTypeName(0) == "refcursor") { cursors.AddRange(rows.Select(r => r[0].ToString())); any = true; continue; }
                    if (outputs != null && rows.Count == 1 && TakeOutputs(rd, rows[0], outputs)) continue;
                    WriteResult(Enumerable.Range(0, rd.FieldCount).Select(i => rd.GetName(i)).ToArray(), Enumerable.Range(0, rd.FieldCount).Select(i => FieldType(rd, i)).ToArray(), rows);
                    Done(doneToken, 0x11, 0xC1, rows.Count);
                    any = true;
                } while (rd.NextResult());
                if (!any) Done(doneToken, (ushort)(rd.RecordsAffected >= 0 && !_nocount ? 0x11 : 1), 0xC5, Math.Max(0, rd.RecordsAffected));
            }
            if (savepoint) Pg("RELEASE SAVEPOINT tds_statement");
        }
        catch (PostgresException ex)
        {
            if (savepoint) Pg("ROLLBACK TO SAVEPOINT tds_statement");
            if (ex.SqlState == "57014" && _attentionAcked) throw new AttentionException();
            throw;
        }
    }

    bool _attentionAcked;

    /// <summary>While a command runs, an attention packet from the client (cancel, timeout) cancels it; the
    /// cancelled request then ends with the attention acknowledgement.</summary>
    IDisposable WatchAttention(NpgsqlCommand command)
    {
        if (_client == null) return null;
        var stop = new Stopper();
        var header = new byte[1];
        new Thread(() =>
        {
            while (!stop.Stopped)
            {
                try
                {
                    if (_client.Client.Poll(100000, System.Net.Sockets.SelectMode.SelectRead) && !stop.Stopped
                        && _client.Client.Receive(header, 1, System.Net.Sockets.SocketFlags.Peek) == 1 && header[0] == 6)
                    {
                        _attentionAcked = true;
                        command.Cancel();
                        return;
                    }
                }
                catch (Exception) { return; }
            }
        }) { IsBackground = true }.Start();
        return stop;
    }

    bool TakeOutputs(NpgsqlDataReader rd, object[] row, List<Par> outputs)
    {
        bool all = true;
        for (int i = 0; i < rd.FieldCount; i++)
        {
            var name = rd.GetName(i).ToLowerInvariant();
            var p = outputs.FirstOrDefault(o => o.Key == name);
            if (p != null) p.Value = row[i];
            else if (name == "return_value") _returnStatus = Convert.ToInt32(row[i]);
            else all = false;
        }
        return all;
    }

    // ---- RPC ----
    int _returnStatus;

    void Rpc(byte[] payload)
    {
        var r = new Rd(payload);
        r.SkipAllHeaders();
        while (r.More)
        {
            int nameLength = r.U16();
            // Of the numbered procedure IDs, only 10 (sp_executesql) is recognised. Any other ID,
            // such as those of sp_prepare or sp_prepexec, is called under the name sp_unsupported,
            // whereas SQL Server runs those procedures.
            string name = nameLength == 0xFFFF ? (r.U16() == 10 ? "sp_executesql" : "sp_unsupported") : r.Uni(nameLength);
            r.U16();
            var pars = new List<Par>();
            while (r.More && r.B[r.P] != 0xFF && r.B[r.P] != 0x80 && r.B[r.P] != 0xFE)
            {
                var pn = r.Uni(r.U8());
                byte status = r.U8();
                var p = ReadParam(r);
                p.Name = pn; p.Output = (status & 1) != 0; p.Ordinal = pars.Count;
                pars.Add(p);
            }
            if (r.More) r.U8();
            _returnStatus = 0;
            bool ok = true;
            try
            {
                // The second sp_executesql parameter, the T-SQL declaration list, is skipped.
                // Parameter types come only from each parameter's TDS type info, not from the
                // declared types SQL Server would use.
                if (name == "sp_executesql") ok = ExecText(pars[0].Value as string ?? "", pars.Skip(2).ToList(), 0xFF);
                else CallProc(name, pars.Where(p => !p.Output).ToList(), null, pars, 0xFF);
            }
            catch (Exception ex) when (!(ex is System.IO.IOException || ex is AttentionException)) { WriteError(ex); ok = false; }
            _w.Write((byte)0x79); _w.Write(_returnStatus);
            foreach (var p in pars.Where(p => p.Output && ok))
            {
                _w.Write((byte)0xAC); _w.Write((ushort)p.Ordinal); BVarChar(p.Name); _w.Write((byte)1); _w.Write(0); _w.Write((ushort)1);
                TypeInfo(p.Type); Value(p.Type, p.Value);
            }
            Done(0xFE, (ushort)((r.More ? 1 : 0) | (ok ? 0 : 2)), 0, 0);
        }
    }

    /// <summary>Stored procedure call (RPC or EXEC): the system routines the project calls are emulated;
    /// any other name is called as a PostgreSQL function whose columns fill the output parameters.</summary>
    void CallProc(string procName, List<Par> inputs, string argSql, List<Par> all, byte doneToken)
    {
        var name = Regex.Replace(procName, @"[\[\]""]", "").ToLowerInvariant();
        if (name.StartsWith("dbo.")) name = name.Substring(4);
        string Arg(string key) => inputs.FirstOrDefault(p => p.Key == key)?.Value?.ToString();
        switch (name)
        {
            case "sp_getapplock":
                _returnStatus = GetAppLock(Arg("resource"), Arg("lockmode") ?? "Exclusive", Arg("lockowner") ?? "Transaction", int.Parse(Arg("locktimeout") ?? "-1"));
                return;
            // With the default Transaction owner, this returns 0 without releasing anything, so
            // the transaction-scoped advisory lock stays held until the transaction ends, whereas
            // SQL Server releases the lock at once.
            case "sp_releaseapplock":
                {
                    var resource = Arg("resource");
                    if ((Arg("lockowner") ?? "Transaction").Equals("Session", StringComparison.OrdinalIgnoreCase)
                        && !(bool)PgScalar("SELECT pg_advisory_unlock(hashtextextended(@p0, 0)) OR pg_advisory_unlock_shared(hashtextextended(@p0, 0))", resource))
                    {
                        _returnStatus = -999;
                        throw new SqlError(1223, "Cannot release the application lock (Database Principal: 'public', Resource: '" + resource + "') because it is not currently held.");
                    }
                    _returnStatus = 0;
                    return;
                }
            // Properties are keyed by name alone, and the level0–level2 object arguments are
            // ignored. Adding a name that already exists overwrites it, and updating a missing
            // name inserts it, whereas SQL Server raises an error in both cases.
            case "sp_addextendedproperty":
            case "sp_updateextendedproperty":
                PgScalar("INSERT INTO tds_extended_property(name, value) VALUES (@p0, @p1) ON CONFLICT (name) DO UPDATE SET value = EXCLUDED.value", Arg("name"), Arg("value"));
                return;
            case "sp_dropextendedproperty":
                PgScalar("DELETE FROM tds_extended_property WHERE name = @p0", Arg("name"));
                return;
        }
        var outputs = all.Where(p => p.Output).ToList();
        var sql = argSql != null
            ? "SELECT * FROM " + name + "(" + argSql + ")"
            : "SELECT * FROM " + name + "(" + string.Join(", ", inputs.Select(p => "\"" + p.Key + "\" => @" + p.Key)) + ")";
        // A procedure written in T-SQL returns one refcursor per result set: fetched inside a transaction.
        bool cursors = (bool)PgScalar("SELECT EXISTS (SELECT 1 FROM pg_proc WHERE proname = @p0 AND prorettype = 'refcursor'::regtype)", name.Substring(name.IndexOf('.') + 1));
        bool own = cursors && _tranCount == 0;
        if (own) Pg("BEGIN");
        try
        {
            var names = cursors ? new List<string>() : null;
            RunSql(sql, argSql != null ? all : inputs, doneToken, outputs, names);
            foreach (var cursor in names ?? new List<string>()) RunSql("FETCH ALL FROM \"" + cursor.Replace("\"", "\"\"") + "\"", new List<Par>(), doneToken, null);
            if (own) Pg("COMMIT");
        }
        catch (Exception) when (own)
        {
            Pg("ROLLBACK");
            throw;
        }
    }

    int GetAppLock(string resource, string mode, string owner, int timeout)
    {
        bool session = owner.Equals("Session", StringComparison.OrdinalIgnoreCase);
        if (!session && _tranCount == 0) throw new SqlError(1223, "The statement or function must be executed in the context of a user transaction.");
        // Only Shared and IntentShared take a shared advisory lock; Update, IntentExclusive and
        // every other mode take an exclusive one. An Update request therefore waits on a Shared
        // holder, which SQL Server's compatibility rules would grant at once.
        var fn = (session ? "pg_try_advisory_lock" : "pg_try_advisory_xact_lock") + (mode.StartsWith("Shared", StringComparison.OrdinalIgnoreCase) || mode.Equals("IntentShared", StringComparison.OrdinalIgnoreCase) ? "_shared" : "");
        var sql = "SELECT " + fn + "(hashtextextended(@p0, 0))";
        var watch = Stopwatch.StartNew();
        for (bool waited = false; ; waited = true)
        {
            if ((bool)PgScalar(sql, resource)) return waited ? 1 : 0; // 0 granted at once, 1 granted after waiting
            if (timeout >= 0 && watch.ElapsedMilliseconds >= timeout) return -1; // timed out
            Thread.Sleep(50);
        }
    }

    static string Arg(string a, List<Par> pars) => a.StartsWith("@") ? pars.FirstOrDefault(p => p.Key == a.Substring(1).ToLowerInvariant())?.Value as string : a;

    /// <summary>The PostgreSQL database that a catalog names (SQL Server compares names without regard to case); null when there is none.</summary>
    string PgDatabase(string name) => PgScalar("SELECT datname FROM pg_database WHERE lower(datname) = lower(@p0) AND NOT datistemplate", name) as string;

    /// <summary>
    /// BACKUP writes pg_dump output for the named database to the file, not a SQL Server backup set
    /// that RESTORE could read.
    /// </summary>
    void Backup(string file, string database)
    {
        if (string.IsNullOrEmpty(file)) throw new SqlError(3201, "Cannot open backup device ''.");
        var b = new NpgsqlConnectionStringBuilder(Program.PgConnectionString) { Database = PgDatabase(database ?? "") };
        if (b.Database == null) throw new SqlError(911, "Database '" + database + "' does not exist. Make sure that the name is entered correctly.");
        var psi = new ProcessStartInfo(Program.PgDump) { RedirectStandardError = true, UseShellExecute = false };
        foreach (var a in new[] { "-h", b.Host, "-p", b.Port.ToString(), "-U", b.Username, "-f", file, b.Database }) psi.ArgumentList.Add(a);
        if (b.Password != null) psi.Environment["PGPASSWORD"] = b.Password;
        using var process = Process.Start(psi);
        var error = process.StandardError.ReadToEnd();
        process.WaitForExit();
        if (process.ExitCode != 0) throw new SqlError(3201, "Cannot open backup device '" + file + "'. " + error.Trim());
        Info(4035, "BACKUP DATABASE successfully processed.");
    }

    // ---- values ----
    static Col ColFor(Type t, List<object[]> rows, int i)
    {
        if (t == typeof(bool)) return new Col { K = Kind.Bit };
        if (t == typeof(byte)) return new Col { K = Kind.I1 };
        if (t == typeof(short)) return new Col { K = Kind.I2 };
        if (t == typeof(int)) return new Col { K = Kind.I4 };
        if (t == typeof(long)) return new Col { K = Kind.I8 };
        if (t == typeof(float)) return new Col { K = Kind.F4 };
        if (t == typeof(double)) return new Col { K = Kind.F8 };
        if (t == typeof(decimal)) return new Col { K = Kind.Dec, Scale = (byte)rows.Select(r => r[i]).OfType<decimal>().Select(d => (int)d.Scale).DefaultIfEmpty(0).Max() };
        // date, datetime2 and datetimeoffset values are all sent as the 8-byte datetime type,
        // rounded to 1/300 second, with offsets converted to local time, whereas SQL Server sends
        // each value with its own type.
        if (t == typeof(DateTime) || t == typeof(DateTimeOffset) || t == typeof(DateOnly)) return new Col { K = Kind.Dt };
        if (t == typeof(Guid)) return new Col { K = Kind.Guid };
        if (t == typeof(byte[])) return new Col { K = rows.Any(r => r[i] is byte[] b && b.Length > 8000) ? Kind.BinMax : Kind.Bin };
        // Text columns are described as nvarchar of 8000 bytes, or nvarchar(max) once a value
        // passes 4000 characters, whatever their PostgreSQL type. SQL Server reports each column's
        // declared type and length instead.
        return new Col { K = rows.Any(r => !(r[i] is DBNull) && Convert.ToString(r[i]).Length > 4000) ? Kind.StrMax : Kind.Str };
    }

    static Type FieldType(NpgsqlDataReader rd, int i)
    {
        try { return rd.GetFieldType(i); } catch (Exception) { return typeof(string); }
    }

    void WriteResult(string[] names, Type[] types, List<object[]> rows)
    {
        var cols = new Col[names.Length];
        for (int i = 0; i < cols.Length; i++)
        {
            var t = rows.Select(r => r[i]).FirstOrDefault(v => !(v is DBNull))?.GetType() ?? types[i];
            cols[i] = ColFor(t, rows, i);
            cols[i].Name = names[i] == "?column?" ? "" : names[i];
        }
        _w.Write((byte)0x81); _w.Write((ushort)cols.Length);
        foreach (var c in cols) { _w.Write(0); _w.Write((ushort)0x09); TypeInfo(c); BVarChar(c.Name); }
        foreach (var row in rows)
        {
            _w.Write((byte)0xD1);
            for (int i = 0; i < cols.Length; i++) Value(cols[i], row[i]);
        }
    }

    void TypeInfo(Col c)
    {
        switch (c.K)
        {
            case Kind.Bit: _w.Write((byte)0x68); _w.Write((byte)1); break;
            case Kind.I1: _w.Write((byte)0x26); _w.Write((byte)1); break;
            case Kind.I2: _w.Write((byte)0x26); _w.Write((byte)2); break;
            case Kind.I4: _w.Write((byte)0x26); _w.Write((byte)4); break;
            case Kind.I8: _w.Write((byte)0x26); _w.Write((byte)8); break;
            case Kind.F4: _w.Write((byte)0x6D); _w.Write((byte)4); break;
            case Kind.F8: _w.Write((byte)0x6D); _w.Write((byte)8); break;
            case Kind.Dec: _w.Write((byte)0x6A); _w.Write((byte)17); _w.Write(c.Prec); _w.Write(c.Scale); break;
            case Kind.Str: _w.Write((byte)0xE7); _w.Write((ushort)8000); _w.Write(Collation); break;
            case Kind.StrMax: _w.Write((byte)0xE7); _w.Write((ushort)0xFFFF); _w.Write(Collation); break;
            case Kind.Bin: _w.Write((byte)0xA5); _w.Write((ushort)8000); break;
            case Kind.BinMax: _w.Write((byte)0xA5); _w.Write((ushort)0xFFFF); break;
            case Kind.Dt: _w.Write((byte)0x6F); _w.Write((byte)8); break;
            case Kind.Guid: _w.Write((byte)0x24); _w.Write((byte)16); break;
        }
    }

    void Value(Col c, object v)
    {
        bool isNull = v == null || v is DBNull;
        switch (c.K)
        {
            case Kind.Str: case Kind.Bin:
                if (isNull) { _w.Write((ushort)0xFFFF); return; }
                var sb = c.K == Kind.Str ? Encoding.Unicode.GetBytes(Text(v)) : (byte[])v;
                _w.Write((ushort)sb.Length); _w.Write(sb); return;
            case Kind.StrMax: case Kind.BinMax:
                if (isNull) { _w.Write(ulong.MaxValue); return; }
                var pb = c.K == Kind.StrMax ? Encoding.Unicode.GetBytes(Text(v)) : (byte[])v;
                _w.Write((ulong)pb.Length);
                if (pb.Length > 0) { _w.Write(pb.Length); _w.Write(pb); }
                _w.Write(0); return;
        }
        if (isNull) { _w.Write((byte)0); return; }
        switch (c.K)
        {
            case Kind.Bit: _w.Write((byte)1); _w.Write((byte)(Convert.ToBoolean(v) ? 1 : 0)); break;
            case Kind.I1: _w.Write((byte)1); _w.Write(Convert.ToByte(v)); break;
            case Kind.I2: _w.Write((byte)2); _w.Write(Convert.ToInt16(v)); break;
            case Kind.I4: _w.Write((byte)4); _w.Write(Convert.ToInt32(v)); break;
            case Kind.I8: _w.Write((byte)8); _w.Write(Convert.ToInt64(v)); break;
            case Kind.F4: _w.Write((byte)4); _w.Write(Convert.ToSingle(v)); break;
            case Kind.F8: _w.Write((byte)8); _w.Write(Convert.ToDouble(v)); break;
            case Kind.Dec:
                {
                    var d = Math.Round(Convert.ToDecimal(v), c.Scale);
                    var big = BigInteger.Abs(new BigInteger(d * (decimal)Math.Pow(10, c.Scale)));
                    var bytes = new byte[16];
                    var raw = big.ToByteArray();
                    Buffer.BlockCopy(raw, 0, bytes, 0, Math.Min(16, raw.Length));
                    _w.Write((byte)17); _w.Write((byte)(d < 0 ? 0 : 1)); _w.Write(bytes);
                    break;
                }
            case Kind.Dt:
                {
                    var dt = v is DateTimeOffset o ? o.LocalDateTime : v is DateOnly dn ? dn.ToDateTime(TimeOnly.MinValue) : Convert.ToDateTime(v);
                    long ticks = (long)Math.Round(dt.TimeOfDay.Ticks / (TimeSpan.TicksPerSecond / 300.0));
                    int days = (dt.Date - Base1900).Days;
                    if (ticks >= 300L * 86400) { ticks = 0; days++; }
                    _w.Write((byte)8); _w.Write(days); _w.Write((uint)ticks);
                    break;
                }
            case Kind.Guid: _w.Write((byte)16); _w.Write(v is Guid g ? g.ToByteArray() : Guid.Parse(v.ToString()).ToByteArray()); break;
        }
    }

    static string Text(object v) => v switch
    {
        string s => s,
        DateTime d => d.ToString("yyyy-MM-dd HH:mm:ss.fff"),
        IFormattable f => f.ToString(null, System.Globalization.CultureInfo.InvariantCulture),
        _ => Convert.ToString(v)
    };

    static Par ReadParam(Rd r)
    {
        byte type = r.U8();
        var p = new Par();
        switch (type)
        {
            case 0x1F: p.Type = new Col { K = Kind.I4 }; p.Db = NpgsqlDbType.Integer; return p;
            // tinyint parameters are bound as PostgreSQL smallint.
            case 0x30: p.Type = new Col { K = Kind.I1 }; p.Db = NpgsqlDbType.Smallint; p.Value = (short)r.U8(); return p;
            case 0x32: p.Type = new Col { K = Kind.Bit }; p.Db = NpgsqlDbType.Boolean; p.Value = r.U8() != 0; return p;
            case 0x34: p.Type = new Col { K = Kind.I2 }; p.Db = NpgsqlDbType.Smallint; p.Value = (short)r.U16(); return p;
            case 0x38: p.Type = new Col { K = Kind.I4 }; p.Db = NpgsqlDbType.Integer; p.Value = r.I32(); return p;
            case 0x7F: p.Type = new Col { K = Kind.I8 }; p.Db = NpgsqlDbType.Bigint; p.Value = r.I64(); return p;
            case 0x3B: p.Type = new Col { K = Kind.F4 }; p.Db = NpgsqlDbType.Real; p.Value = BitConverter.ToSingle(r.Bytes(4)); return p;
            case 0x3E: p.Type = new Col { K = Kind.F8 }; p.Db = NpgsqlDbType.Double; p.Value = BitConverter.ToDouble(r.Bytes(8)); return p;
            case 0x3D: p.Type = new Col { K = Kind.Dt }; p.Db = NpgsqlDbType.Timestamp; p.Value = DateTime1900(r, 8); return p;
            case 0x3A: p.Type = new Col { K = Kind.Dt }; p.Db = NpgsqlDbType.Timestamp; p.Value = DateTime1900(r, 4); return p;
            // money and smallmoney parameters become numeric with scale 4 and come back as
            // decimal, not as the money type.
            case 0x3C: p.Type = new Col { K = Kind.Dec, Scale = 4 }; p.Db = NpgsqlDbType.Numeric; p.Value = Money(r, 8); return p;
            case 0x7A: p.Type = new Col { K = Kind.Dec, Scale = 4 }; p.Db = NpgsqlDbType.Numeric; p.Value = Money(r, 4); return p;
            case 0x26:
                {
                    int max = r.U8(), len = r.U8();
                    p.Type = new Col { K = max == 1 ? Kind.I1 : max == 2 ? Kind.I2 : max == 4 ? Kind.I4 : Kind.I8 };
                    p.Db = max == 8 ? NpgsqlDbType.Bigint : max == 4 ? NpgsqlDbType.Integer : NpgsqlDbType.Smallint;
                    p.Value = len == 0 ? null : len == 1 ? (short)r.U8() : len == 2 ? (short)r.U16() : len == 4 ? r.I32() : (object)r.I64();
                    return p;
                }
            case 0x68: { r.U8(); int len = r.U8(); p.Type = new Col { K = Kind.Bit }; p.Db = NpgsqlDbType.Boolean; p.Value = len == 0 ? null : (object)(r.U8() != 0); return p; }
            case 0x6D:
                {
                    r.U8(); int len = r.U8();
                    p.Type = new Col { K = Kind.F8 }; p.Db = NpgsqlDbType.Double;
                    p.Value = len == 0 ? null : len == 4 ? BitConverter.ToSingle(r.Bytes(4)) : (object)BitConverter.ToDouble(r.Bytes(8));
                    return p;
                }
            case 0x6A: case 0x6C:
                {
                    r.U8(); byte prec = r.U8(), scale = r.U8(); int len = r.U8();
                    p.Type = new Col { K = Kind.Dec, Prec = prec, Scale = scale }; p.Db = NpgsqlDbType.Numeric;
                    if (len == 0) return p;
                    bool positive = r.U8() == 1;
                    var mag = new BigInteger(r.Bytes(len - 1).Concat(new byte[] { 0 }).ToArray());
                    var d = (decimal)mag / (decimal)Math.Pow(10, scale);
                    p.Value = positive ? d : -d;
                    return p;
                }
            case 0x6E: { r.U8(); int len = r.U8(); p.Type = new Col { K = Kind.Dec, Scale = 4 }; p.Db = NpgsqlDbType.Numeric; p.Value = len == 0 ? null : (object)Money(r, len); return p; }
            case 0x6F: { r.U8(); int len = r.U8(); p.Type = new Col { K = Kind.Dt }; p.Db = NpgsqlDbType.Timestamp; p.Value = len == 0 ? null : (object)DateTime1900(r, len); return p; }
            case 0x28: { int len = r.U8(); p.Type = new Col { K = Kind.Dt }; p.Db = NpgsqlDbType.Date; p.Value = len == 0 ? null : (object)Date3(r); return p; }
            // time parameters come back described as nvarchar, not time.
            case 0x29: { int scale = r.U8(), len = r.U8(); p.Type = new Col { K = Kind.Str }; p.Db = NpgsqlDbType.Time; p.Value = len == 0 ? null : (object)Time(r, len, scale); return p; }
            case 0x2A: case 0x2B:
                {
                    int scale = r.U8(), len = r.U8();
                    p.Type = new Col { K = Kind.Dt }; p.Db = NpgsqlDbType.Timestamp;
                    if (len == 0) return p;
                    var time = Time(r, len - (type == 0x2A ? 3 : 5), scale);
                    var date = Date3(r).Add(time);
                    // A datetimeoffset parameter keeps only the local wall-clock time: the offset
                    // is added and then dropped, and the value is bound as a timestamp without
                    // time zone.
                    if (type == 0x2B) { var offset = (short)r.U16(); date = DateTime.SpecifyKind(date.AddMinutes(offset), DateTimeKind.Unspecified); }
                    p.Value = date;
                    return p;
                }
            case 0x24: { r.U8(); int len = r.U8(); p.Type = new Col { K = Kind.Guid }; p.Db = NpgsqlDbType.Uuid; p.Value = len == 0 ? null : (object)new Guid(r.Bytes(16)); return p; }
            case 0xE7: case 0xEF: case 0xA7: case 0xAF:
                {
                    // The five skipped bytes are the collation. Non-Unicode text is decoded with
                    // code page 1250 whatever the collation names, whereas SQL Server uses the
                    // code page of the collation sent.
                    int max = r.U16(); r.Bytes(5);
                    bool unicode = type == 0xE7 || type == 0xEF;
                    var enc = unicode ? Encoding.Unicode : Encoding.GetEncoding(1250);
                    p.Type = new Col { K = Kind.StrMax }; p.Db = NpgsqlDbType.Unknown;
                    byte[] data;
                    if (max == 0xFFFF) data = r.Plp();
                    else { int len = r.U16(); data = len == 0xFFFF ? null : r.Bytes(len); }
                    p.Value = data == null ? null : enc.GetString(data);
                    return p;
                }
            case 0xA5: case 0xAD:
                {
                    int max = r.U16();
                    p.Type = new Col { K = Kind.BinMax }; p.Db = NpgsqlDbType.Bytea;
                    if (max == 0xFFFF) p.Value = r.Plp();
                    else { int len = r.U16(); p.Value = len == 0xFFFF ? null : r.Bytes(len); }
                    return p;
                }
            case 0x63: case 0x23: case 0x22:
                {
                    r.I32(); if (type != 0x22) r.Bytes(5);
                    int len = r.I32();
                    var data = len < 0 ? null : r.Bytes(len);
                    p.Type = new Col { K = type == 0x22 ? Kind.BinMax : Kind.StrMax };
                    p.Db = type == 0x22 ? NpgsqlDbType.Bytea : NpgsqlDbType.Unknown;
                    p.Value = data == null ? null : type == 0x22 ? data : (object)(type == 0x63 ? Encoding.Unicode : Encoding.GetEncoding(1250)).GetString(data);
                    return p;
                }
            case 0xF1:
                {
                    // For xml, any schema collection names are read and discarded, and the value
                    // is bound as plain text.
                    if (r.U8() != 0) { r.Uni(r.U8()); r.Uni(r.U8()); r.Uni(r.U16()); }
                    var data = r.Plp();
                    p.Type = new Col { K = Kind.StrMax }; p.Db = NpgsqlDbType.Unknown; p.Value = data == null ? null : Encoding.Unicode.GetString(data);
                    return p;
                }
        }
        // Other parameter types, such as sql_variant, table-valued parameters and CLR user-defined
        // types, are rejected with error 8016, whereas SQL Server accepts them.
        throw new SqlError(8016, "Parameter type 0x" + type.ToString("X2") + " is not supported by the stand-in.");
    }

    static decimal Money(Rd r, int len) => len == 4 ? r.I32() / 10000m : (((long)r.I32() << 32) | r.U32()) / 10000m;
    static DateTime DateTime1900(Rd r, int len) => len == 4 ? Base1900.AddDays(r.U16()).AddMinutes(r.U16()) : Base1900.AddDays(r.I32()).AddTicks((long)Math.Round(r.U32() * (TimeSpan.TicksPerSecond / 300.0)));
    static DateTime Date3(Rd r) { var b = r.Bytes(3); return DateTime.MinValue.AddDays(b[0] | b[1] << 8 | b[2] << 16); }
    static TimeSpan Time(Rd r, int len, int scale)
    {
        var b = r.Bytes(len);
        long v = 0;
        for (int i = len - 1; i >= 0; i--) v = (v << 8) | b[i];
        for (int i = scale; i < 7; i++) v *= 10;
        return new TimeSpan(v);
    }
}
