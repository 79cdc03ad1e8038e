// Stand-in for SQL Server: rewrites the T-SQL forms the project sends into PostgreSQL. Splits a batch into
// statements, then per statement either names a session action (transactions, NOCOUNT, EXEC, BACKUP, IF) or
// gives PostgreSQL text. Unquoted names are left to PostgreSQL's lower-case folding; [x] and "x" become "x" in
// lower case, so names are case-insensitive throughout. What is not rewritten goes to PostgreSQL as it is.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

enum TK { Word, Var, Str, QId, Num, Op, LP, RP, Comma, Semi, Dot, Raw }

class Tok
{
    public TK K; public string S;
    public Tok(TK k, string s) { K = k; S = s; }
    public bool Is(params string[] words) => K == TK.Word && words.Any(w => S.Equals(w, StringComparison.OrdinalIgnoreCase));
    public string U => S.ToUpperInvariant();
    public string Name => K == TK.QId || K == TK.Word ? S.ToLowerInvariant() : S;
    public override string ToString() => K switch { TK.QId => "\"" + S.ToLowerInvariant().Replace("\"", "\"\"") + "\"", TK.Str => "'" + S.Replace("'", "''") + "'", _ => S };
}

class Step
{
    public string Kind = "sql", Sql, A;
    public Step Inner;
    public List<KeyValuePair<string, string>> Args;
}

static class Rewriter
{
    static readonly string[] Starters = { "SELECT", "INSERT", "UPDATE", "DELETE", "SET", "DECLARE", "EXEC", "EXECUTE", "CREATE", "ALTER", "DROP",
        "TRUNCATE", "BEGIN", "COMMIT", "ROLLBACK", "SAVE", "IF", "PRINT", "RETURN", "BACKUP", "USE", "MERGE", "WHILE", "RAISERROR", "GRANT",
        "OPEN", "FETCH", "CLOSE", "DEALLOCATE" };
    static readonly string[] SetOptions = { "NOCOUNT", "XACT_ABORT", "ANSI_NULLS", "ANSI_PADDING", "ANSI_WARNINGS", "QUOTED_IDENTIFIER", "TRANSACTION",
        "IDENTITY_INSERT", "DATEFORMAT", "LOCK_TIMEOUT", "ARITHABORT", "CONCAT_NULL_YIELDS_NULL", "NUMERIC_ROUNDABORT", "DEADLOCK_PRIORITY", "LANGUAGE",
        "ROWCOUNT", "ANSI_NULL_DFLT_ON", "DATEFIRST", "TEXTSIZE", "IMPLICIT_TRANSACTIONS", "CURSOR_CLOSE_ON_COMMIT" };
    static readonly string[] Hints = { "NOLOCK", "ROWLOCK", "UPDLOCK", "HOLDLOCK", "READPAST", "XLOCK", "TABLOCK", "TABLOCKX", "PAGLOCK", "NOWAIT",
        "READCOMMITTED", "READUNCOMMITTED", "REPEATABLEREAD", "SERIALIZABLE", "FASTFIRSTROW" };

    public static List<Tok> Tokenize(string sql)
    {
        var list = new List<Tok>();
        int i = 0, n = sql.Length;
        while (i < n)
        {
            char c = sql[i];
            if (char.IsWhiteSpace(c)) { i++; continue; }
            if (c == '-' && i + 1 < n && sql[i + 1] == '-') { while (i < n && sql[i] != '\n') i++; continue; }
            if (c == '/' && i + 1 < n && sql[i + 1] == '*') { int e = sql.IndexOf("*/", i + 2, StringComparison.Ordinal); i = e < 0 ? n : e + 2; continue; }
            if ((c == 'N' || c == 'n') && i + 1 < n && sql[i + 1] == '\'') { i++; c = '\''; }
            if (c == '\'' || c == '[' || c == '"')
            {
                char close = c == '[' ? ']' : c;
                var sb = new StringBuilder();
                i++;
                while (i < n)
                {
                    if (sql[i] == close) { if (i + 1 < n && sql[i + 1] == close) { sb.Append(close); i += 2; continue; } i++; break; }
                    sb.Append(sql[i++]);
                }
                list.Add(new Tok(c == '\'' ? TK.Str : TK.QId, sb.ToString()));
                continue;
            }
            int start = i;
            if (c == '@') { i++; while (i < n && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '@' || sql[i] == '#' || sql[i] == '$')) i++; list.Add(new Tok(TK.Var, sql.Substring(start, i - start))); continue; }
            if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(sql[i + 1])))
            {
                if (c == '0' && i + 1 < n && (sql[i + 1] == 'x' || sql[i + 1] == 'X'))
                {
                    i += 2; while (i < n && Uri.IsHexDigit(sql[i])) i++;
                    list.Add(new Tok(TK.Raw, "'\\x" + sql.Substring(start + 2, i - start - 2) + "'::bytea")); continue;
                }
                while (i < n && (char.IsDigit(sql[i]) || sql[i] == '.' || ((sql[i] == 'e' || sql[i] == 'E') && i + 1 < n && (char.IsDigit(sql[i + 1]) || sql[i + 1] == '-')))) i += sql[i] == 'e' || sql[i] == 'E' ? 2 : 1;
                list.Add(new Tok(TK.Num, sql.Substring(start, i - start))); continue;
            }
            if (char.IsLetter(c) || c == '_' || c == '#')
            {
                while (i < n && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '#' || sql[i] == '$')) i++;
                var w = sql.Substring(start, i - start);
                // #name and ##name both become the ordinary word tmp_name. Only a CREATE TABLE of
                // such a name makes a PostgreSQL TEMP table, and that name is shared with any real
                // table called tmp_name. SQL Server keeps # tables apart in tempdb.
                list.Add(new Tok(TK.Word, w.StartsWith("#") ? "tmp_" + w.TrimStart('#') : w));
                continue;
            }
            i++;
            switch (c)
            {
                case '(': list.Add(new Tok(TK.LP, "(")); continue;
                case ')': list.Add(new Tok(TK.RP, ")")); continue;
                case ',': list.Add(new Tok(TK.Comma, ",")); continue;
                case ';': list.Add(new Tok(TK.Semi, ";")); continue;
                case '.': list.Add(new Tok(TK.Dot, ".")); continue;
            }
            if (i < n && "<>!=|:+-*/%".IndexOf(c) >= 0 && (sql.Substring(i - 1, 2) is "<=" or ">=" or "<>" or "!=" or "||" or "::" or "!<" or "!>" or "+=" or "-=")) i++;
            var op = sql.Substring(start, i - start);
            list.Add(new Tok(TK.Op, op == "!<" ? ">=" : op == "!>" ? "<=" : op));
        }
        return list;
    }

    /// <summary>Splits a batch into statements: at ';', GO, and at a statement keyword that can't continue the
    /// current statement (T-SQL needs no separators).</summary>
    public static List<List<Tok>> Split(string sql)
    {
        var result = new List<List<Tok>>();
        var cur = new List<Tok>();
        int depth = 0;
        bool ifPending = false, whole = false;
        string first = null;
        var toks = Tokenize(sql);
        for (int i = 0; i < toks.Count; i++)
        {
            var t = toks[i];
            if (t.K == TK.LP) depth++;
            if (t.K == TK.RP) depth--;
            if (!whole && depth == 0)
            {
                if (t.K == TK.Semi || t.Is("GO")) { if (cur.Count > 0) result.Add(cur); cur = new List<Tok>(); first = null; ifPending = false; continue; }
                if (t.K == TK.Word && Starters.Contains(t.U) && cur.Count > 0 && StartsStatement(t, i + 1 < toks.Count ? toks[i + 1] : null, cur, first))
                {
                    if (ifPending) { ifPending = false; first = t.U; }
                    else { result.Add(cur); cur = new List<Tok>(); first = null; }
                }
            }
            if (first == null && t.K == TK.Word)
            {
                first = t.U;
                ifPending = first == "IF";
            }
            cur.Add(t);
            if (cur.Count >= 2 && cur[0].Is("CREATE", "ALTER") && (t.Is("TRIGGER", "PROCEDURE", "PROC", "FUNCTION"))) whole = true;
        }
        if (cur.Count > 0) result.Add(cur);
        return result;
    }

    static bool StartsStatement(Tok t, Tok next, List<Tok> cur, string first)
    {
        var prev = cur[cur.Count - 1];
        if (first == "SET" && cur.Count > 1 && cur[1].K == TK.Word) return true;
        if (prev.K == TK.Comma || prev.K == TK.Op || prev.K == TK.LP) return false;
        if (prev.Is("UNION", "ALL", "EXCEPT", "INTERSECT", "FOR", "AFTER", "ON", "OF", "INSTEAD", "AS", "THEN", "ELSE", "DISTINCT")) return false;
        bool TopLevelHas(params string[] words)
        {
            int d = 0;
            foreach (var x in cur) { if (x.K == TK.LP) d++; else if (x.K == TK.RP) d--; else if (d == 0 && x.Is(words)) return true; }
            return false;
        }
        switch (t.U)
        {
            case "SELECT": return !(first == "INSERT" && !TopLevelHas("SELECT", "VALUES")) && first != "WITH";
            case "SET":
                if (first == "UPDATE" && !TopLevelHas("SET")) return false;
                return next != null && (next.K == TK.Var || next.Is(SetOptions));
            case "DROP": case "ALTER": return first != "ALTER";
            case "BEGIN": return next != null && next.Is("TRAN", "TRANSACTION", "DISTRIBUTED");
            default: return true;
        }
    }

    static readonly HashSet<string> TypeNames = new HashSet<string> { "int", "bigint", "smallint", "tinyint", "bit", "datetime", "datetime2",
        "smalldatetime", "date", "time", "nvarchar", "varchar", "nchar", "char", "ntext", "text", "decimal", "numeric", "money", "smallmoney",
        "float", "real", "uniqueidentifier", "varbinary", "binary", "image", "xml", "sql_variant" };

    static Step Sql(string s) => new Step { Sql = s };
    static Step Error(string s) => new Step { Kind = "error", A = s };

    public static Step Translate(List<Tok> t, int tranCount)
    {
        if (t.Count == 0) return new Step { Kind = "nop" };
        string W(int i) => i < t.Count && t[i].K == TK.Word ? t[i].U : "";
        switch (W(0))
        {
            case "SET":
                if (W(1) == "NOCOUNT") return new Step { Kind = "nocount", A = W(2).ToLowerInvariant() };
                if (t.Count > 1 && t[1].K == TK.Var) return Error("Variables are not supported by the SQL Server stand-in.");
                // Every SET option other than NOCOUNT is accepted and has no effect here,
                // including XACT_ABORT, ROWCOUNT and IDENTITY_INSERT. SQL Server applies each of
                // them to the session.
                return new Step { Kind = "nop" };
            case "BEGIN":
                if (W(1) == "TRAN" || W(1) == "TRANSACTION" || W(1) == "DISTRIBUTED") return new Step { Kind = "begin" };
                return Error("BEGIN … END blocks are not supported by the SQL Server stand-in.");
            case "COMMIT": return new Step { Kind = "commit" };
            case "ROLLBACK": return new Step { Kind = "rollback", A = t.Count > 2 ? t[2].Name : null };
            case "SAVE": return new Step { Kind = "save", A = t[t.Count - 1].Name };
            // USE does not switch database, PRINT sends no informational message and GRANT grants
            // nothing, although SQL Server performs all three.
            case "USE": case "PRINT": case "GRANT": return new Step { Kind = "nop" };
            case "DECLARE": case "WHILE": case "RAISERROR": case "MERGE": case "RETURN":
                return Error(W(0) + " is not supported by the SQL Server stand-in.");
            case "BACKUP":
                {
                    int disk = t.FindIndex(x => x.Is("DISK"));
                    if (W(1) != "DATABASE" || disk < 0 || disk + 2 >= t.Count) return Error("Only BACKUP DATABASE … TO DISK = … is supported.");
                    var target = t[disk + 2];
                    return new Step { Kind = "backup", A = target.K == TK.Var ? target.S : target.S, Sql = t[2].S };
                }
            case "EXEC": case "EXECUTE": return Exec(t);
            case "IF":
                {
                    int d = 0, split = -1;
                    for (int i = 1; i < t.Count && split < 0; i++)
                    {
                        if (t[i].K == TK.LP) d++; else if (t[i].K == TK.RP) d--;
                        else if (d == 0 && t[i].K == TK.Word && Starters.Contains(t[i].U)) split = i;
                    }
                    if (split < 0) return Error("IF without a statement is not supported.");
                    return new Step { Kind = "if", Sql = "SELECT CASE WHEN " + Rewrite(t.GetRange(1, split - 1), tranCount) + " THEN true ELSE false END", Inner = Translate(t.GetRange(split, t.Count - split), tranCount) };
                }
            case "DROP":
                if (W(1) == "TRIGGER") return Sql("SELECT tds_drop_trigger('" + t[t.Count - 1].Name.Replace("'", "''") + "')");
                if (W(1) == "PROCEDURE" || W(1) == "PROC") return Sql("DROP FUNCTION " + string.Join(" ", t.Skip(2).Select(x => x.ToString())));
                break;
            case "CREATE": case "ALTER":
                {
                    int k = 1;
                    if (W(1) == "OR" && W(2) == "ALTER") k = 3;
                    if (W(k) == "TRIGGER") return Trigger(t, k + 1, tranCount);
                    if (W(k) == "PROCEDURE" || W(k) == "PROC") return Procedure(t, k + 1, tranCount);
                    if (W(k) == "FUNCTION")
                        return Error("CREATE FUNCTION in T-SQL is not supported by the SQL Server stand-in: send it as PostgreSQL in a batch starting with --pg.");
                    if (W(k) == "VIEW" && (k == 3 || W(0) == "ALTER")) return Sql("CREATE OR REPLACE VIEW " + Rewrite(t.GetRange(k + 1, t.Count - k - 1), tranCount));
                    if (W(0) == "ALTER" && W(1) == "TABLE") return AlterTable(t, tranCount);
                    break;
                }
        }
        return Sql(Rewrite(t, tranCount));
    }

    /// <summary>ALTER TABLE t [WITH CHECK] ADD …: DEFAULT … FOR col becomes ALTER COLUMN col SET DEFAULT; several
    /// added columns each get ADD; ALTER COLUMN c type [NOT] NULL becomes TYPE and SET/DROP NOT NULL.</summary>
    static Step AlterTable(List<Tok> input, int tc)
    {
        var t = input.Where((x, k) => !(x.Is("CHECK", "NOCHECK") && k > 0 && input[k - 1].Is("WITH")) && !(x.Is("WITH") && k + 1 < input.Count && input[k + 1].Is("CHECK", "NOCHECK"))).ToList();
        int at = 3;
        while (at < t.Count && t[at].K == TK.Dot) at += 2;
        string table = Rewrite(t.GetRange(2, at - 2), tc);
        if (at >= t.Count) return Error("Unsupported ALTER TABLE form.");
        // ALTER TABLE … CHECK or NOCHECK CONSTRAINT does nothing here, so constraints stay
        // enforced where SQL Server would turn them off or on. WITH CHECK or WITH NOCHECK before
        // ADD was dropped above, so PostgreSQL checks an added constraint against existing rows as
        // it normally does.
        if (t[at].Is("CHECK", "NOCHECK")) return new Step { Kind = "nop" };
        var rest = t.GetRange(at + 1, t.Count - at - 1);
        if (t[at].Is("ADD"))
        {
            int def = rest.FindIndex(x => x.Is("DEFAULT")), forAt = rest.FindIndex(x => x.Is("FOR"));
            if (def >= 0 && forAt > def)
                return Sql("ALTER TABLE " + table + " ALTER COLUMN " + Rewrite(rest.GetRange(forAt + 1, rest.Count - forAt - 1), tc) + " SET DEFAULT " + Rewrite(rest.GetRange(def + 1, forAt - def - 1), tc));
            if (rest.Count > 0 && !rest[0].Is("CONSTRAINT", "PRIMARY", "UNIQUE", "FOREIGN", "CHECK"))
                return Sql("ALTER TABLE " + table + " " + string.Join(", ", SplitArgs(rest, -1, rest.Count).Select(a => "ADD COLUMN " + Rewrite(a, tc))));
        }
        if (t[at].Is("ALTER") && rest.Count > 2 && rest[0].Is("COLUMN"))
        {
            var col = rest[1].ToString();
            bool notNull = rest.Count > 2 && rest[rest.Count - 1].Is("NULL") && rest[rest.Count - 2].Is("NOT");
            bool nullable = !notNull && rest[rest.Count - 1].Is("NULL");
            int typeEnd = rest.Count - (notNull ? 2 : nullable ? 1 : 0);
            return Sql("ALTER TABLE " + table + " ALTER COLUMN " + col + " TYPE " + Rewrite(rest.GetRange(2, typeEnd - 2), tc)
                + (notNull ? ", ALTER COLUMN " + col + " SET NOT NULL" : nullable ? ", ALTER COLUMN " + col + " DROP NOT NULL" : ""));
        }
        return Sql(Rewrite(t, tc));
    }

    static Step Exec(List<Tok> t)
    {
        int i = 1;
        if (t.Count > 2 && t[1].K == TK.Var && t[2].S == "=") i = 3;
        if (i >= t.Count || t[i].K == TK.LP || t[i].K == TK.Str) return Error("Dynamic EXEC is not supported by the SQL Server stand-in.");
        var name = new StringBuilder();
        while (i < t.Count && (t[i].K == TK.Word || t[i].K == TK.QId || t[i].K == TK.Dot)) name.Append(t[i++].Name);
        var args = new List<KeyValuePair<string, string>>();
        var sql = new List<string>();
        foreach (var arg in SplitArgs(t, i - 1, t.Count))
        {
            var a = arg.Where(x => !x.Is("OUTPUT", "OUT")).ToList();
            if (a.Count == 0) continue;
            string key = null;
            if (a.Count > 2 && a[0].K == TK.Var && a[1].S == "=") { key = a[0].S.TrimStart('@').ToLowerInvariant(); a = a.Skip(2).ToList(); }
            var value = Rewrite(a, 0);
            args.Add(new KeyValuePair<string, string>(key ?? "", a.Count == 1 && a[0].K == TK.Str ? "'" + a[0].S : value));
            sql.Add(key == null ? value : "\"" + key + "\" => " + value);
        }
        return new Step { Kind = "exec", A = name.ToString(), Args = args, Sql = string.Join(", ", sql) };
    }

    /// <summary>Top-level comma-separated pieces of t between the token at open (exclusive) and end (exclusive).</summary>
    static List<List<Tok>> SplitArgs(List<Tok> t, int open, int end)
    {
        var result = new List<List<Tok>> { new List<Tok>() };
        int d = 0;
        for (int i = open + 1; i < end; i++)
        {
            if (t[i].K == TK.LP) d++;
            if (t[i].K == TK.RP) d--;
            if (d == 0 && t[i].K == TK.Comma) { result.Add(new List<Tok>()); continue; }
            result[result.Count - 1].Add(t[i]);
        }
        return result;
    }

    static int Close(List<Tok> t, int open)
    {
        int d = 0;
        for (int i = open; i < t.Count; i++) { if (t[i].K == TK.LP) d++; else if (t[i].K == TK.RP && --d == 0) return i; }
        return t.Count - 1;
    }

    /// <summary>CREATE TRIGGER name ON table AFTER|FOR event[, event] AS [BEGIN] body [END] becomes a plpgsql
    /// function and one statement-level trigger per event whose transition tables are named inserted/deleted.</summary>
    static Step Trigger(List<Tok> t, int k, int tranCount)
    {
        int on = t.FindIndex(x => x.Is("ON"));
        int asAt = t.FindIndex(x => x.Is("AS"));
        if (on < 0 || asAt < 0) return Error("Unsupported CREATE TRIGGER form.");
        var name = string.Concat(t.Skip(k).Take(on - k).Select(x => x.Name)).Replace("dbo.", "");
        var table = string.Concat(t.Skip(on + 1).Take(asAt - on - 1).TakeWhile(x => !x.Is("AFTER", "FOR", "INSTEAD")).Select(x => x.ToString())).Replace("\"dbo\".", "").Replace("dbo.", "");
        var events = t.Skip(on + 1).Take(asAt - on - 1).Where(x => x.Is("INSERT", "UPDATE", "DELETE")).Select(x => x.U).ToList();
        if (t.Skip(on + 1).Take(asAt - on - 1).Any(x => x.Is("INSTEAD"))) return Error("INSTEAD OF triggers are not supported by the SQL Server stand-in.");
        var body = t.GetRange(asAt + 1, t.Count - asAt - 1);
        if (body.Count > 0 && body[0].Is("BEGIN") && body[body.Count - 1].Is("END")) body = body.GetRange(1, body.Count - 2);
        string declarations, statements;
        try { statements = Procedural(body, tranCount, out declarations); }
        catch (NotSupportedException ex) { return Error("Trigger " + name + ": " + ex.Message); }
        var fn = "tds_trg_" + name;
        var sb = new StringBuilder();
        sb.Append("CREATE OR REPLACE FUNCTION ").Append(fn).Append("() RETURNS trigger LANGUAGE plpgsql AS $tds$ ")
          .Append(declarations.Length > 0 ? "DECLARE " + declarations : "").Append(" BEGIN ").Append(statements).Append(" RETURN NULL; END $tds$;");
        foreach (var ev in events)
        {
            var referencing = ev == "INSERT" ? "NEW TABLE AS inserted" : ev == "DELETE" ? "OLD TABLE AS deleted" : "OLD TABLE AS deleted NEW TABLE AS inserted";
            var trg = events.Count == 1 ? name : name + "__" + ev.ToLowerInvariant();
            sb.Append(" CREATE TRIGGER \"").Append(trg).Append("\" AFTER ").Append(ev).Append(" ON ").Append(table)
              .Append(" REFERENCING ").Append(referencing).Append(" FOR EACH STATEMENT EXECUTE FUNCTION ").Append(fn).Append("();");
        }
        return Sql(sb.ToString());
    }

    /// <summary>CREATE PROCEDURE name @p type [= default], … AS body → a plpgsql function of the same parameters
    /// (called by name) returning one refcursor per result set the body SELECTs.</summary>
    static Step Procedure(List<Tok> t, int k, int tc)
    {
        var name = new StringBuilder();
        while (k < t.Count && (t[k].K == TK.Word || t[k].K == TK.QId || t[k].K == TK.Dot) && !t[k].Is("AS")) name.Append(t[k++].Name);
        int asAt = t.FindIndex(k, x => x.Is("AS"));
        if (asAt < 0) return Error("Unsupported CREATE PROCEDURE form.");
        var head = t.GetRange(k, asAt - k);
        if (head.Count > 1 && head[0].K == TK.LP && head[head.Count - 1].K == TK.RP) head = head.GetRange(1, head.Count - 2);
        var parameters = new List<string>();
        var aliases = new StringBuilder();
        foreach (var p in SplitArgs(head, -1, head.Count).Where(a => a.Count > 1 && a[0].K == TK.Var))
        {
            var pn = p[0].S.Substring(1).ToLowerInvariant();
            var rest = p.Skip(1).Where(x => !x.Is("OUTPUT", "OUT", "READONLY", "AS")).ToList();
            int eq = rest.FindIndex(x => x.S == "=");
            parameters.Add("\"" + pn + "\" " + Rewrite(eq < 0 ? rest : rest.GetRange(0, eq), tc) + (eq < 0 ? "" : " DEFAULT " + Rewrite(rest.GetRange(eq + 1, rest.Count - eq - 1), tc)));
            aliases.Append("v_").Append(pn).Append(" ALIAS FOR $").Append(parameters.Count).Append("; ");
        }
        var body = t.GetRange(asAt + 1, t.Count - asAt - 1);
        if (body.Count > 0 && body[0].Is("BEGIN") && body[body.Count - 1].Is("END")) body = body.GetRange(1, body.Count - 2);
        string declarations, statements;
        try { _procedure = true; statements = Procedural(body, tc, out declarations); }
        catch (NotSupportedException ex) { return Error("Procedure " + name + ": " + ex.Message); }
        finally { _procedure = false; }
        var fn = name.ToString().Replace("dbo.", "");
        return Sql("DROP FUNCTION IF EXISTS " + fn + "; CREATE FUNCTION " + fn + "(" + string.Join(", ", parameters) + ") RETURNS SETOF refcursor LANGUAGE plpgsql AS $tds$ #variable_conflict use_column\n DECLARE "
            + aliases + declarations + " BEGIN " + statements + " RETURN; END $tds$;");
    }

    /// <summary>The session's database (Initial Catalog) that DB_NAME() answers.</summary>
    [ThreadStatic] public static string Database;
    [ThreadStatic] static bool _procedure;
    [ThreadStatic] static int _cursors;

    // ---- procedural T-SQL (trigger and procedure bodies) → plpgsql: variables @x become v_x ----
    static string Procedural(List<Tok> body, int tranCount, out string declarations)
    {
        _cursors = 0;
        var t = new List<Tok>();
        for (int k = 0; k < body.Count; k++)
        {
            var x = body[k];
            if (x.K == TK.Var && x.U == "@@FETCH_STATUS" && k + 2 < body.Count && body[k + 2].S == "0")
            { t.Add(new Tok(TK.Raw, body[k + 1].S == "=" ? "FOUND" : "NOT FOUND")); k += 2; }
            else if (x.K == TK.Var && !x.S.StartsWith("@@")) t.Add(new Tok(TK.Word, "v_" + x.S.Substring(1).ToLowerInvariant()));
            else t.Add(x);
        }
        var decls = new StringBuilder();
        int i = 0;
        var result = Block(t, ref i, decls, tranCount, false);
        declarations = decls.ToString();
        return result;
    }

    static string Block(List<Tok> t, ref int i, StringBuilder decls, int tc, bool untilEnd)
    {
        var sb = new StringBuilder();
        while (i < t.Count)
        {
            if (t[i].K == TK.Semi) { i++; continue; }
            if (t[i].Is("END")) { if (untilEnd) i++; break; }
            if (t[i].Is("ELSE")) break;
            sb.Append(ProcStatement(t, ref i, decls, tc)).Append(' ');
        }
        return sb.ToString();
    }

    /// <summary>End (exclusive) of the plain statement starting at start: a ';', a block keyword or the next statement.</summary>
    static int StatementEnd(List<Tok> t, int start)
    {
        int d = 0, cases = 0;
        var cur = new List<Tok> { t[start] };
        string first = t[start].U;
        for (int k = start + 1; k < t.Count; k++)
        {
            var x = t[k];
            if (x.K == TK.LP) d++; else if (x.K == TK.RP) d--;
            else if (x.Is("CASE")) cases++;
            else if (x.Is("END") && cases > 0) cases--;
            else if (d == 0 && cases == 0 && (x.K == TK.Semi || x.Is("END", "ELSE"))) return k;
            else if (d == 0 && cases == 0 && x.K == TK.Word && Starters.Contains(x.U) && StartsStatement(x, k + 1 < t.Count ? t[k + 1] : null, cur, first)) return k;
            cur.Add(x);
        }
        return t.Count;
    }

    static string ProcStatement(List<Tok> t, ref int i, StringBuilder decls, int tc)
    {
        var w = t[i].K == TK.Word ? t[i].U : "";
        string Range(int from, int to) => Rewrite(t.GetRange(from, to - from), tc);
        switch (w)
        {
            case "BEGIN":
                if (i + 1 < t.Count && t[i + 1].Is("TRAN", "TRANSACTION")) throw new NotSupportedException("transactions in a trigger");
                i++;
                return Block(t, ref i, decls, tc, true);
            case "IF": case "WHILE":
                {
                    int d = 0, k = i + 1;
                    for (; k < t.Count; k++)
                    {
                        if (t[k].K == TK.LP) d++; else if (t[k].K == TK.RP) d--;
                        else if (d == 0 && t[k].K == TK.Word && (t[k].Is("BEGIN") || Starters.Contains(t[k].U))) break;
                    }
                    var cond = Range(i + 1, k);
                    i = k;
                    var then = ProcStatement(t, ref i, decls, tc);
                    if (w == "WHILE") return "WHILE " + cond + " LOOP " + then + " END LOOP;";
                    while (i < t.Count && t[i].K == TK.Semi) i++;
                    var otherwise = "";
                    if (i < t.Count && t[i].Is("ELSE")) { i++; otherwise = " ELSE " + ProcStatement(t, ref i, decls, tc); }
                    return "IF " + cond + " THEN " + then + otherwise + " END IF;";
                }
            case "DECLARE":
                {
                    int end = StatementEnd(t, i);
                    int cursor = t.FindIndex(i, end - i, x => x.Is("CURSOR"));
                    if (cursor > 0)
                    {
                        int forAt = t.FindIndex(cursor, x => x.Is("FOR"));
                        end = StatementEnd(t, forAt + 1);
                        decls.Append(t[i + 1].Name).Append(" SCROLL CURSOR FOR ").Append(Range(forAt + 1, end)).Append("; ");
                    }
                    else
                        foreach (var v in SplitArgs(t, i, end)) decls.Append(v[0].S).Append(' ').Append(Rewrite(v.Skip(1).Where(x => !x.Is("AS")).ToList(), tc)).Append("; ");
                    i = end;
                    return "";
                }
            case "SET":
                {
                    int end = StatementEnd(t, i);
                    var s = t[i + 1].S.StartsWith("v_") && t[i + 2].S == "=" ? t[i + 1].S + " := " + Range(i + 3, end) + ";" : "";
                    i = end;
                    return s;
                }
            case "SELECT":
                {
                    int end = StatementEnd(t, i);
                    if (!(t[i + 1].S.StartsWith("v_") && t[i + 2].S == "="))
                    {
                        var plain = Range(i, end);
                        i = end;
                        if (!_procedure) return "PERFORM " + plain.Substring(7) + ";";
                        var cursor = "tds_c" + ++_cursors;
                        decls.Append(cursor).Append(" refcursor; ");
                        return "OPEN " + cursor + " FOR " + plain + "; RETURN NEXT " + cursor + ";";
                    }
                    int d = 0, from = end;
                    for (int k = i + 1; k < end; k++) { if (t[k].K == TK.LP) d++; else if (t[k].K == TK.RP) d--; else if (d == 0 && t[k].Is("FROM")) { from = k; break; } }
                    var items = SplitArgs(t, i, from);
                    var s = "SELECT " + string.Join(", ", items.Select(a => Rewrite(a.Skip(2).ToList(), tc))) + " INTO " + string.Join(", ", items.Select(a => a[0].S)) + " " + Range(from, end) + ";";
                    i = end;
                    return s;
                }
            case "EXEC": case "EXECUTE":
                {
                    int end = StatementEnd(t, i);
                    var s = "PERFORM " + t[i + 1].Name + "(" + string.Join(", ", SplitArgs(t, i + 1, end).Where(a => a.Count > 0).Select(a => Rewrite(a, tc))) + ");";
                    i = end;
                    return s;
                }
            case "DEALLOCATE": i = StatementEnd(t, i); return "";
            // Any value after RETURN is dropped, so a procedure's return status never reaches the
            // caller, as it would in SQL Server.
            case "RETURN": i = StatementEnd(t, i); return _procedure ? "RETURN;" : "RETURN NULL;";
            default:
                {
                    int end = StatementEnd(t, i);
                    var step = Translate(t.GetRange(i, end - i), tc);
                    i = end;
                    if (step.Kind == "nop" || step.Kind == "nocount") return "";
                    if (step.Kind != "sql") throw new NotSupportedException(step.A ?? step.Kind);
                    return step.Sql + ";";
                }
        }
    }

    static string Lit(string s) => "'" + s.Replace("'", "''") + "'";

    /// <summary>
    /// Each property gives the same fixed answer whatever PostgreSQL runs behind it, while SQL
    /// Server reports its own build and settings.
    /// </summary>
    static string ServerProperty(string name) => name.ToLowerInvariant() switch
    {
        "productversion" => "'13.0.5026.0'",
        "productlevel" => "'SP2'",
        "edition" => "'Express Edition (64-bit)'",
        "editionid" => "(-1592396055)::bigint",
        "engineedition" => "4",
        "isfulltextinstalled" => "0",
        "filestreameffectivelevel" => "0",
        "isintegratedsecurityonly" => "0",
        "collation" => "'Polish_CI_AS'",
        "servername" or "machinename" => "'SQLSTANDIN'",
        "instancename" => "NULL",
        _ => "NULL"
    };

    /// <summary>
    /// weekday maps to dow, which counts Sunday as 0, one less than SQL Server's us_english Sunday
    /// = 1. millisecond maps to milliseconds, which includes the seconds (0 to 59999) where SQL
    /// Server gives 0 to 999. week follows PostgreSQL's ISO weeks, not weeks counted from January
    /// 1.
    /// </summary>
    static string DatePart(string part) => part.ToLowerInvariant() switch
    {
        "yy" or "yyyy" or "year" => "year", "mm" or "m" or "month" => "month", "dd" or "d" or "day" => "day",
        "hh" or "hour" => "hour", "mi" or "n" or "minute" => "minute", "ss" or "s" or "second" => "second",
        "wk" or "ww" or "week" => "week", "dw" or "weekday" => "dow", "dy" or "y" or "dayofyear" => "doy", "ms" or "millisecond" => "milliseconds",
        _ => part.ToLowerInvariant()
    };

    /// <summary>The expression-level rewrite of one statement (or a part of one) into PostgreSQL text.</summary>
    public static string Rewrite(List<Tok> input, int tranCount)
    {
        var t = new List<Tok>(input);
        bool createTable = t.Count > 1 && t[0].Is("CREATE") && (t[1].Is("TABLE") || t.Take(4).Any(x => x.Is("INDEX")));
        for (int i = 0; i < t.Count; i++)
            if (t[i].K == TK.QId && TypeNames.Contains(t[i].S.ToLowerInvariant()) && (i == 0 || t[i - 1].K != TK.Dot)) t[i] = new Tok(TK.Word, t[i].S);
        for (int i = 0; i + 1 < t.Count; i++)
            if ((t[i].K == TK.Word || t[i].K == TK.QId) && t[i].S.Equals("dbo", StringComparison.OrdinalIgnoreCase) && t[i + 1].K == TK.Dot && (i == 0 || t[i - 1].K != TK.Dot)) t.RemoveRange(i, 2);
        if (t.Count > 0 && t[0].Is("UPDATE")) UpdateFrom(t);
        if (t.Count > 1 && t[0].Is("INSERT") && !t[1].Is("INTO")) t.Insert(1, new Tok(TK.Word, "INTO"));
        if (t.Count > 2 && t[0].Is("DELETE") && !t[1].Is("FROM") && (t.Count == 2 || t[2].Is("WHERE"))) t.Insert(1, new Tok(TK.Word, "FROM"));
        if (t.Count > 2 && t[0].Is("CREATE") && t[1].Is("TABLE") && t[2].S.StartsWith("tmp_")) t.Insert(1, new Tok(TK.Word, "TEMP"));
        for (int i = 0; i < t.Count; i++)
        {
            var x = t[i];
            var next = i + 1 < t.Count ? t[i + 1] : null;
            bool call = next != null && next.K == TK.LP;
            if (x.K == TK.Var)
            {
                switch (x.U)
                {
                    case "@@IDENTITY": t[i] = new Tok(TK.Raw, "lastval()"); break;
                    case "@@TRANCOUNT": t[i] = new Tok(TK.Raw, tranCount.ToString()); break;
                    case "@@VERSION": t[i] = new Tok(TK.Raw, "'Microsoft SQL Server 2016 (SP2) stand-in on ' || version()"); break;
                    case "@@SPID": t[i] = new Tok(TK.Raw, "pg_backend_pid()"); break;
                    case "@@SERVERNAME": t[i] = new Tok(TK.Raw, "'SQLSTANDIN'"); break;
                }
                continue;
            }
            // + becomes || only next to a string literal. Between two string columns or
            // expressions it stays +, which PostgreSQL does not define for text, whereas SQL
            // Server concatenates strings with it.
            if (x.K == TK.Op && x.S == "+" && (t[i - 1].K == TK.Str || next?.K == TK.Str)) { t[i] = new Tok(TK.Op, "||"); continue; }
            if (x.K != TK.Word) continue;
            bool afterDot = i > 0 && t[i - 1].K == TK.Dot;
            if (afterDot || next?.K == TK.Dot) continue;
            switch (x.U)
            {
                case "GETDATE": case "SYSDATETIME": case "CURRENT_TIMESTAMP":
                    if (call) t.RemoveRange(i + 1, 2);
                    // LOCALTIMESTAMP, like now() below, is fixed by PostgreSQL at the start of the
                    // transaction, so every call inside one transaction sees the same time. SQL
                    // Server reads the clock again for each statement.
                    t[i] = new Tok(TK.Raw, "LOCALTIMESTAMP"); continue;
                case "GETUTCDATE": case "SYSUTCDATETIME":
                    if (call) { t.RemoveRange(i + 1, 2); t[i] = new Tok(TK.Raw, "(now() AT TIME ZONE 'utc')"); }
                    continue;
                case "SYSDATETIMEOFFSET": if (call) { t.RemoveRange(i + 1, 2); t[i] = new Tok(TK.Raw, "now()"); } continue;
                case "ISNULL": if (call) t[i] = new Tok(TK.Raw, "COALESCE"); continue;
                // length counts trailing spaces, which SQL Server's LEN leaves out.
                case "LEN": if (call) t[i] = new Tok(TK.Raw, "length"); continue;
                case "NEWID": if (call) t[i] = new Tok(TK.Raw, "gen_random_uuid"); continue;
                // SCOPE_IDENTITY() and @@IDENTITY both become lastval(), the last value any
                // sequence gave out in the PostgreSQL session, so a value a trigger generates
                // replaces the caller's. SQL Server's SCOPE_IDENTITY keeps to the current scope.
                case "SCOPE_IDENTITY": if (call) t[i] = new Tok(TK.Raw, "lastval"); continue;
                case "DB_NAME": if (call && i + 2 < t.Count && t[i + 2].K == TK.RP) { t.RemoveRange(i + 1, 2); t[i] = new Tok(TK.Raw, Lit(Database ?? "erp")); } continue;
                // ILIKE ignores case as the Polish_CI collation does. PostgreSQL patterns know
                // only % and _, so T-SQL classes such as [a-z] or [^x] are matched as literal
                // text.
                case "LIKE": t[i] = new Tok(TK.Raw, "ILIKE"); continue;
                case "TOP":
                    if (i > 0 && t[i - 1].Is("SELECT", "DISTINCT", "ALL")) { Top(t, i); i--; }
                    continue;
                case "WITH":
                    // Table hints such as NOLOCK or UPDLOCK, INDEX hints and WITH (option = …) on
                    // CREATE TABLE or INDEX are removed and change nothing about PostgreSQL's
                    // locking or storage.
                    if (call && i + 2 < t.Count && (t[i + 2].Is(Hints) || t[i + 2].Is("INDEX") || (createTable && i + 3 < t.Count && t[i + 3].S == "="))) { t.RemoveRange(i, Close(t, i + 1) - i + 1); i--; }
                    continue;
                case "CLUSTERED": case "NONCLUSTERED": case "ROWGUIDCOL": t.RemoveAt(i); i--; continue;
                case "ASC": case "DESC": if (createTable && t[0].Is("CREATE") && t[1].Is("TABLE")) { t.RemoveAt(i); i--; } continue;
                // Collations named in the statement are dropped, so comparisons use PostgreSQL's
                // default collation for the column or database.
                case "COLLATE": t.RemoveRange(i, 2); i--; continue;
                case "TEXTIMAGE_ON": t.RemoveRange(i, 2); i--; continue;
                case "ON":
                    if (createTable && next != null && next.S.Equals("PRIMARY", StringComparison.OrdinalIgnoreCase) && (i + 2 == t.Count || t[i + 2].K != TK.LP)) { t.RemoveRange(i, 2); i--; }
                    continue;
                case "IDENTITY":
                    {
                        var s = "GENERATED BY DEFAULT AS IDENTITY";
                        int end = i;
                        if (call) { var a = SplitArgs(t, i + 1, Close(t, i + 1)); end = Close(t, i + 1); if (a.Count == 2) s += " (START WITH " + Join(a[0]) + " INCREMENT BY " + Join(a[1]) + ")"; }
                        t.RemoveRange(i, end - i + 1); t.Insert(i, new Tok(TK.Raw, s));
                        continue;
                    }
                case "SERVERPROPERTY":
                    if (call && i + 2 < t.Count && t[i + 2].K == TK.Str) { var prop = t[i + 2].S; t.RemoveRange(i, Close(t, i + 1) - i + 1); t.Insert(i, new Tok(TK.Raw, ServerProperty(prop))); }
                    continue;
            }
            if (call)
            {
                int close = Close(t, i + 1);
                var a = SplitArgs(t, i + 1, close);
                string R(int k) => k < a.Count ? Rewrite(a[k], tranCount) : "";
                string rep = null;
                switch (x.U)
                {
                    case "COUNT": case "COUNT_BIG": rep = "COUNT(" + string.Join(", ", a.Select(z => Rewrite(z, tranCount))) + ")" + (x.U == "COUNT" ? "::int" : ""); break;
                    case "DATALENGTH": rep = "octet_length(" + R(0) + ")::bigint"; break;
                    // CONVERT keeps only its type and value, dropping a third argument, the style
                    // SQL Server uses to format dates and numbers. CHARINDEX below likewise loses
                    // its start position.
                    case "CONVERT": rep = "CAST(" + R(1) + " AS " + R(0) + ")"; break;
                    case "CHARINDEX": rep = "strpos(" + R(1) + ", " + R(0) + ")"; break;
                    case "DATEADD": rep = "(" + R(2) + " + (" + R(1) + ") * INTERVAL '1 " + DatePart(a[0][0].S) + "')"; break;
                    case "DATEPART":
                        rep = a[0][0].Is("TZOFFSET", "tz") ? "(EXTRACT(TIMEZONE FROM now()) / 60)::int" : "EXTRACT(" + DatePart(a[0][0].S) + " FROM " + R(1) + ")::int"; break;
                    case "YEAR": case "MONTH": case "DAY": rep = "EXTRACT(" + x.U + " FROM " + R(0) + ")::int"; break;
                    // For day, dates are subtracted, which agrees with SQL Server's count of
                    // crossed midnights. Second, minute and hour floor the elapsed time, and every
                    // other part, month, year and week included, counts whole elapsed days. SQL
                    // Server counts crossed boundaries of the named part, so DATEDIFF(hour,
                    // '10:59', '11:01') gives 1 there and 0 here.
                    case "DATEDIFF":
                        {
                            var part = DatePart(a[0][0].S);
                            rep = part == "day" ? "(CAST(" + R(2) + " AS date) - CAST(" + R(1) + " AS date))"
                                : "FLOOR(EXTRACT(EPOCH FROM (" + R(2) + ") - (" + R(1) + ")) / " + (part == "second" ? "1" : part == "minute" ? "60" : part == "hour" ? "3600" : "86400") + ")::int";
                            break;
                        }
                }
                if (rep != null) { t.RemoveRange(i, close - i + 1); t.Insert(i, new Tok(TK.Raw, rep)); continue; }
            }
            // types
            string type = x.U switch
            {
                "NVARCHAR" => "varchar", "NCHAR" => "char", "NTEXT" => "text", "DATETIME" or "DATETIME2" or "SMALLDATETIME" => "timestamp",
                "BIT" => "boolean", "TINYINT" => "smallint", "MONEY" or "SMALLMONEY" => "numeric(19,4)", "UNIQUEIDENTIFIER" => "uuid",
                "VARBINARY" or "BINARY" or "IMAGE" => "bytea", "SQL_VARIANT" => "text", _ => null
            };
            bool max = call && i + 3 < t.Count && t[i + 2].Is("MAX") && t[i + 3].K == TK.RP;
            if (type == null && max && x.Is("VARCHAR", "CHAR")) type = "text";
            if (type == null) continue;
            if (call && (max || type == "bytea" || type == "timestamp")) t.RemoveRange(i + 1, Close(t, i + 1) - i);
            t[i] = new Tok(TK.Raw, max ? "text" : type);
        }
        return Join(t);
    }

    /// <summary>SELECT TOP n … → SELECT … LIMIT n, the LIMIT placed at the end of that query.</summary>
    static void Top(List<Tok> t, int i)
    {
        string limit;
        int remove;
        if (t[i + 1].K == TK.LP) { int c = Close(t, i + 1); limit = Join(t.GetRange(i + 2, c - i - 2)); remove = c - i + 1; }
        else { limit = t[i + 1].ToString(); remove = 2; }
        // TOP n PERCENT becomes LIMIT n rows, and WITH TIES is dropped. Neither the percentage nor
        // the tied rows SQL Server would add are kept.
        if (i + remove < t.Count && t[i + remove].Is("PERCENT")) remove++;
        if (i + remove + 1 < t.Count && t[i + remove].Is("WITH") && t[i + remove + 1].Is("TIES")) remove += 2;
        t.RemoveRange(i, remove);
        int d = 0, end = t.Count;
        for (int k = i; k < t.Count; k++)
        {
            if (t[k].K == TK.LP) d++;
            else if (t[k].K == TK.RP && --d < 0) { end = k; break; }
            else if (t[k].K == TK.Semi && d == 0) { end = k; break; }
        }
        t.Insert(end, new Tok(TK.Raw, "LIMIT " + limit));
    }

    /// <summary>UPDATE alias SET a.x = … FROM table [AS] alias JOIN other ON cond WHERE w →
    /// UPDATE table AS alias SET x = … FROM other WHERE cond AND (w); qualifiers in SET are dropped.</summary>
    static void UpdateFrom(List<Tok> t)
    {
        int d = 0, set = -1, from = -1, where = -1;
        for (int i = 0; i < t.Count; i++)
        {
            if (t[i].K == TK.LP) d++; else if (t[i].K == TK.RP) d--;
            else if (d == 0 && set < 0 && t[i].Is("SET")) set = i;
            else if (d == 0 && set >= 0 && from < 0 && where < 0 && t[i].Is("FROM")) from = i;
            else if (d == 0 && set >= 0 && where < 0 && t[i].Is("WHERE")) where = i;
        }
        if (set < 0) return;
        int end = from >= 0 ? from : where >= 0 ? where : t.Count;
        for (int i = end - 1; i > set; i--)
            if (i + 2 < t.Count && t[i].K == TK.Dot && t[i + 2].S == "=" && (t[i - 2].K == TK.Comma || i - 2 == set)) { t.RemoveRange(i - 1, 2); end -= 2; if (from >= 0) from -= 2; if (where >= 0) where -= 2; }
        if (from < 0) return;
        var target = t[1].Name;
        int stop = where >= 0 ? where : t.Count;
        int itemEnd = from + 1;
        while (itemEnd < stop && !t[itemEnd].Is("INNER", "JOIN", "LEFT", "CROSS") && t[itemEnd].K != TK.Comma) itemEnd++;
        var item = t.GetRange(from + 1, itemEnd - from - 1);
        var alias = item.Count > 1 ? item[item.Count - 1].Name : item.Count == 1 ? item[0].Name : null;
        if (alias != target && (item.Count == 0 || item[0].Name != target)) return;
        var rest = t.GetRange(itemEnd, stop - itemEnd);
        var whereTail = where >= 0 ? t.GetRange(where + 1, t.Count - where - 1) : new List<Tok>();
        var result = new List<Tok> { t[0] };
        result.AddRange(item.Count > 1 ? item.Take(1).Concat(new[] { new Tok(TK.Word, "AS") }).Concat(item.Skip(item.Count - 1)) : item);
        result.AddRange(t.GetRange(set, from - set));
        var conditions = new List<List<Tok>>();
        if (rest.Count > 0 && rest[0].K == TK.Comma) { result.Add(new Tok(TK.Word, "FROM")); result.AddRange(rest.Skip(1)); }
        else if (rest.Count > 0)
        {
            int j = rest[0].Is("INNER") ? 2 : 1;
            int onAt = rest.FindIndex(x => x.Is("ON"));
            int next = rest.FindIndex(onAt + 1, x => x.Is("INNER", "JOIN", "LEFT"));
            if (next < 0) next = rest.Count;
            result.Add(new Tok(TK.Word, "FROM"));
            result.AddRange(rest.GetRange(j, onAt - j));
            result.AddRange(rest.GetRange(next, rest.Count - next));
            conditions.Add(rest.GetRange(onAt + 1, next - onAt - 1));
        }
        if (whereTail.Count > 0) conditions.Add(whereTail);
        for (int c = 0; c < conditions.Count; c++)
        {
            result.Add(new Tok(TK.Word, c == 0 ? "WHERE" : "AND"));
            result.Add(new Tok(TK.LP, "("));
            result.AddRange(conditions[c]);
            result.Add(new Tok(TK.RP, ")"));
        }
        t.Clear();
        t.AddRange(result);
    }

    static string Join(List<Tok> t)
    {
        var sb = new StringBuilder();
        for (int i = 0; i < t.Count; i++)
        {
            if (i > 0 && t[i].K != TK.Dot && t[i - 1].K != TK.Dot && t[i].K != TK.Comma && t[i - 1].K != TK.LP && t[i].K != TK.RP) sb.Append(' ');
            sb.Append(t[i]);
        }
        return sb.ToString();
    }
}
