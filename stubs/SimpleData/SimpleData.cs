// Stand-in for the Simple.Data library, which no package registry here serves. It holds only the forms the
// GT connector (003) calls: dynamic database/table/column objects over an ADO.NET SqlConnection that build
// parameterised SQL (FindAll, Find, FindBy<Col>, All, Select, FirstOrDefault, UpdateBy<Col>, Update(record),
// UpdateAll, Insert, stored procedures), and records read case-insensitively with DBNull as null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Dynamic;
using System.Linq;
using System.Text;

namespace Simple.Data
{
    public static class Database
    {
        public static dynamic OpenConnection(string connectionString)
        {
            return new DataStrategy(connectionString);
        }
    }

    /// <summary>The database: members are tables (or schemas), methods are stored procedures.</summary>
    public class DataStrategy : DynamicObject
    {
        private static readonly Dictionary<string, string[]> KeyCache = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
        internal readonly string ConnectionString;

        public DataStrategy(string connectionString) { ConnectionString = connectionString; }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            result = new DynamicTable(this, binder.Name);
            return true;
        }

        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            result = RunProcedure(Quote(binder.Name), args);
            return true;
        }

        internal static string Quote(string name) { return "[" + name.Replace("]", "]]") + "]"; }

        internal static object ToDb(object value)
        {
            if (value == null) return DBNull.Value;
            if (value is Enum) return Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()));
            return value;
        }

        internal static string AddParameter(SqlCommand cmd, object value)
        {
            string name = "@p" + cmd.Parameters.Count;
            cmd.Parameters.AddWithValue(name, ToDb(value));
            return name;
        }

        internal List<SimpleRecord> Query(Action<SqlCommand> build)
        {
            var rows = new List<SimpleRecord>();
            using (var conn = new SqlConnection(ConnectionString))
            using (var cmd = conn.CreateCommand())
            {
                build(cmd);
                conn.Open();
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            object v = reader.GetValue(i);
                            values[reader.GetName(i)] = v is DBNull ? null : v;
                        }
                        rows.Add(new SimpleRecord(values));
                    }
                }
            }
            return rows;
        }

        internal int Execute(Action<SqlCommand> build)
        {
            using (var conn = new SqlConnection(ConnectionString))
            using (var cmd = conn.CreateCommand())
            {
                build(cmd);
                conn.Open();
                return cmd.ExecuteNonQuery();
            }
        }

        internal List<SimpleRecord> RunProcedure(string quotedName, object[] args)
        {
            return Query(cmd =>
            {
                var names = args.Select(a => AddParameter(cmd, a)).ToArray();
                cmd.CommandText = "EXEC " + quotedName + (names.Length > 0 ? " " + string.Join(", ", names) : "");
            });
        }

        internal string[] GetKeyColumns(string table)
        {
            string cacheKey = ConnectionString + "|" + table;
            lock (KeyCache)
            {
                string[] keys;
                if (KeyCache.TryGetValue(cacheKey, out keys)) return keys;
            }
            var found = Query(cmd =>
            {
                cmd.CommandText = "SELECT k.COLUMN_NAME FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS t " +
                    "JOIN INFORMATION_SCHEMA.KEY_COLUMN_USAGE k ON k.CONSTRAINT_NAME = t.CONSTRAINT_NAME AND k.TABLE_NAME = t.TABLE_NAME " +
                    "WHERE t.CONSTRAINT_TYPE = 'PRIMARY KEY' AND UPPER(t.TABLE_NAME) = UPPER(@p0) ORDER BY k.ORDINAL_POSITION";
                cmd.Parameters.AddWithValue("@p0", table);
            }).Select(r => (string)r.Values.Values.First()).ToArray();
            if (found.Length == 0)
                throw new InvalidOperationException("Tabela " + table + " nie ma klucza głównego.");
            lock (KeyCache) KeyCache[cacheKey] = found;
            return found;
        }
    }

    /// <summary>A table (or a schema, when a stored procedure is called on it, as in db.dbo.sp(...)).</summary>
    public class DynamicTable : DynamicObject
    {
        internal readonly DataStrategy Db;
        internal readonly string Name;

        public DynamicTable(DataStrategy db, string name) { Db = db; Name = name; }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            result = new ObjectReference(this, binder.Name);
            return true;
        }

        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            string method = binder.Name;
            var names = binder.CallInfo.ArgumentNames;
            result = null;
            // In this stub, FindBy and UpdateBy take the rest of the method name as one column, so
            // FindByNameAndCity looks for a column named NameAndCity, while Simple.Data splits
            // such names on And into several columns.
            if (method == "All")
                result = new SimpleQuery(this, null, null);
            else if (method == "FindAll")
                result = new SimpleQuery(this, (SimpleExpression)args[0], null);
            else if (method == "Find")
                result = new SimpleQuery(this, (SimpleExpression)args[0], null).FirstOrDefault();
            else if (method.StartsWith("FindBy", StringComparison.Ordinal))
                result = new SimpleQuery(this, new ObjectReference(this, method.Substring(6)) == args[0], null).FirstOrDefault();
            else if (method.StartsWith("UpdateBy", StringComparison.Ordinal))
            {
                string keyName = method.Substring(8);
                var named = Named(names, args);
                var key = named.First(p => string.Equals(p.Key, keyName, StringComparison.OrdinalIgnoreCase));
                result = Update(named.Where(p => p.Key != key.Key), new[] { key });
            }
            else if (method == "UpdateAll")
                result = Update(Named(names, args), new KeyValuePair<string, object>[0]);
            else if (method == "Update")
            {
                var record = (SimpleRecord)args[0];
                var keys = Db.GetKeyColumns(Name);
                result = Update(record.Values.Where(p => !keys.Contains(p.Key, StringComparer.OrdinalIgnoreCase)),
                    keys.Select(k => new KeyValuePair<string, object>(k, record.Values[k])));
            }
            else if (method == "Insert")
            {
                var named = Named(names, args);
                // In this stub, Insert gives the number of rows affected, while Simple.Data gives
                // back the inserted row.
                result = Db.Execute(cmd => cmd.CommandText = "INSERT INTO " + DataStrategy.Quote(Name) + " (" +
                    string.Join(", ", named.Select(p => DataStrategy.Quote(p.Key))) + ") VALUES (" +
                    string.Join(", ", named.Select(p => DataStrategy.AddParameter(cmd, p.Value))) + ")");
            }
            else
                result = Db.RunProcedure(DataStrategy.Quote(Name) + "." + DataStrategy.Quote(method), args);
            return true;
        }

        private static List<KeyValuePair<string, object>> Named(IList<string> names, object[] args)
        {
            // Named arguments come last in args; Simple.Data forms here pass only named ones.
            int offset = args.Length - names.Count;
            return names.Select((n, i) => new KeyValuePair<string, object>(n, args[offset + i])).ToList();
        }

        private int Update(IEnumerable<KeyValuePair<string, object>> set, IEnumerable<KeyValuePair<string, object>> where)
        {
            return Db.Execute(cmd =>
            {
                var sql = new StringBuilder("UPDATE ").Append(DataStrategy.Quote(Name)).Append(" SET ");
                sql.Append(string.Join(", ", set.Select(p => DataStrategy.Quote(p.Key) + " = " + DataStrategy.AddParameter(cmd, p.Value))));
                var conditions = where.Select(p => p.Value == null ? DataStrategy.Quote(p.Key) + " IS NULL"
                    : DataStrategy.Quote(p.Key) + " = " + DataStrategy.AddParameter(cmd, p.Value)).ToList();
                if (conditions.Count > 0) sql.Append(" WHERE ").Append(string.Join(" AND ", conditions));
                cmd.CommandText = sql.ToString();
            });
        }
    }

    /// <summary>A column of a table; comparing it gives a <see cref="SimpleExpression"/>.</summary>
    public class ObjectReference
    {
        internal readonly DynamicTable Table;
        internal readonly string Name;

        public ObjectReference(DynamicTable table, string name) { Table = table; Name = name; }

        internal string Sql { get { return DataStrategy.Quote(Table.Name) + "." + DataStrategy.Quote(Name); } }

        private static SimpleExpression Compare(ObjectReference c, string op, object value)
        {
            return new SimpleExpression(c, op, value);
        }

        public static SimpleExpression operator ==(ObjectReference c, object v) { return Compare(c, "=", v); }
        public static SimpleExpression operator !=(ObjectReference c, object v) { return Compare(c, "<>", v); }
        public static SimpleExpression operator <(ObjectReference c, object v) { return Compare(c, "<", v); }
        public static SimpleExpression operator >(ObjectReference c, object v) { return Compare(c, ">", v); }
        public static SimpleExpression operator <=(ObjectReference c, object v) { return Compare(c, "<=", v); }
        public static SimpleExpression operator >=(ObjectReference c, object v) { return Compare(c, ">=", v); }
        public static SimpleExpression operator ==(ObjectReference c, ObjectReference v) { return Compare(c, "=", v); }
        public static SimpleExpression operator !=(ObjectReference c, ObjectReference v) { return Compare(c, "<>", v); }
        public static SimpleExpression operator <(ObjectReference c, ObjectReference v) { return Compare(c, "<", v); }
        public static SimpleExpression operator >(ObjectReference c, ObjectReference v) { return Compare(c, ">", v); }
        public static SimpleExpression operator <=(ObjectReference c, ObjectReference v) { return Compare(c, "<=", v); }
        public static SimpleExpression operator >=(ObjectReference c, ObjectReference v) { return Compare(c, ">=", v); }

        public override bool Equals(object obj) { return ReferenceEquals(this, obj); }
        public override int GetHashCode() { return Sql.GetHashCode(); }
    }

    /// <summary>
    /// A WHERE condition. operator true/false both answer false, so dynamic &amp;&amp; and || always combine both
    /// sides through &amp; and |.
    /// </summary>
    public class SimpleExpression
    {
        private readonly object _left;
        private readonly string _op;
        private readonly object _right;

        internal SimpleExpression(object left, string op, object right)
        {
            _left = left; _op = op; _right = right;
        }

        public static SimpleExpression operator &(SimpleExpression a, SimpleExpression b) { return new SimpleExpression(a, "AND", b); }
        public static SimpleExpression operator |(SimpleExpression a, SimpleExpression b) { return new SimpleExpression(a, "OR", b); }
        public static bool operator true(SimpleExpression e) { return false; }
        public static bool operator false(SimpleExpression e) { return false; }

        internal string ToSql(SqlCommand cmd)
        {
            if (_left is SimpleExpression)
                return "(" + ((SimpleExpression)_left).ToSql(cmd) + " " + _op + " " + ((SimpleExpression)_right).ToSql(cmd) + ")";
            string column = ((ObjectReference)_left).Sql;
            if (_right == null)
                return column + (_op == "=" ? " IS NULL" : _op == "<>" ? " IS NOT NULL" : " " + _op + " NULL");
            if (_right is ObjectReference)
                return column + " " + _op + " " + ((ObjectReference)_right).Sql;
            return column + " " + _op + " " + DataStrategy.AddParameter(cmd, _right);
        }
    }

    /// <summary>A SELECT run when enumerated.</summary>
    public class SimpleQuery : IEnumerable<object>
    {
        private readonly DynamicTable _table;
        private readonly SimpleExpression _where;
        private readonly ObjectReference[] _columns;

        public SimpleQuery(DynamicTable table, SimpleExpression where, ObjectReference[] columns)
        {
            _table = table; _where = where; _columns = columns;
        }

        public SimpleQuery Select(params ObjectReference[] columns)
        {
            return new SimpleQuery(_table, _where, columns);
        }

        public dynamic FirstOrDefault()
        {
            return Run(true).FirstOrDefault();
        }

        private List<SimpleRecord> Run(bool first)
        {
            return _table.Db.Query(cmd =>
            {
                var sql = new StringBuilder("SELECT ").Append(first ? "TOP 1 " : "")
                    .Append(_columns == null || _columns.Length == 0 ? "*" : string.Join(", ", _columns.Select(c => c.Sql)))
                    .Append(" FROM ").Append(DataStrategy.Quote(_table.Name));
                if (_where != null) sql.Append(" WHERE ").Append(_where.ToSql(cmd));
                cmd.CommandText = sql.ToString();
            });
        }

        public IEnumerator<object> GetEnumerator() { return Run(false).Cast<object>().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>A row: columns by name, case-insensitive, DBNull read as null.</summary>
    public class SimpleRecord : DynamicObject
    {
        internal readonly Dictionary<string, object> Values;

        public SimpleRecord(Dictionary<string, object> values) { Values = values; }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            return Values.TryGetValue(binder.Name, out result);
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            Values[binder.Name] = value;
            return true;
        }

        public override IEnumerable<string> GetDynamicMemberNames() { return Values.Keys; }
    }
}
