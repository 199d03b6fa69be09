// SQL Server stand-in: the T-SQL built-in functions SQLite lacks (registered on every connection) and SQL Server's type conversions.
using System;
using System.Globalization;
using System.Linq;
using System.Security;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    /// <summary>
    /// 表的一列:名字、声明的类型、是否自增列
    /// </summary>
    internal sealed class StandInColumn
    {
        public string Name;
        public string Type;
        public bool IsIdentity;

        public bool IsDate
        {
            get { return TSqlFunctions.ClrType(Type) == typeof(DateTime); }
        }
    }

    /// <summary>
    /// T-SQL 函数与类型转换
    /// </summary>
    internal static class TSqlFunctions
    {
        #region 注册
        public static void Register(SqliteConnection db)
        {
            // Integer sums here are 64-bit, unlike SQL Server, where int plus int past the int
            // range raises an arithmetic overflow error.
            db.CreateFunction<string, object, object>("tsql_convert", (type, v) => ToSqlite(Convert(v, type)), true);
            db.CreateFunction<object, object, object>("tsql_add", Add, true);
            db.CreateFunction<string, object>("tsql_len", s => s == null ? null : (object)(long)s.TrimEnd(' ').Length, true);
            db.CreateFunction<string, string, object>("tsql_charindex", (find, s) => find == null || s == null ? null : (object)(find.Length == 0 ? 0L : s.IndexOf(find, StringComparison.OrdinalIgnoreCase) + 1L), true);
            db.CreateFunction<string, long?, string>("tsql_replicate", (s, n) => s == null || n == null || n < 0 ? null : string.Concat(Enumerable.Repeat(s, (int)n)), true);
            db.CreateFunction<string, long?, long?, string, string>("tsql_stuff", (s, start, len, with) =>
                s == null || start == null || len == null || start < 1 || start > s.Length || len < 0 ? null : s.Substring(0, (int)start - 1) + with + s.Substring((int)Math.Min(s.Length, start.Value - 1 + len.Value)), true);
            db.CreateFunction<string, long?, string>("tsql_left", (s, n) => s == null || n == null ? null : s.Substring(0, (int)Math.Min(s.Length, n.Value)), true);
            db.CreateFunction<string, long?, string>("tsql_right", (s, n) => s == null || n == null ? null : s.Substring((int)Math.Max(0, s.Length - n.Value)), true);
            db.CreateFunction<object, object, object>("tsql_as", (x, v) => (x is long || x is double) && v is string && double.TryParse((string)v, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? Number((string)v) : v, true);
            db.CreateFunction<object>("tsql_getdate", () => ToSqlite(DateTime.Now));
            db.CreateFunction<string, string, string>("tsql_xml", (name, v) => v == null ? "" : string.Format(" {0}=\"{1}\"", name, SecurityElement.Escape(v).Replace("&apos;", "'")), true);
        }
        #endregion

        #region 运算
        public static string Str(object v)
        {
            return System.Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// T-SQL 的 +:两边都是字符串时连接,否则按数相加(字符串先转成数)
        /// </summary>
        private static object Add(object a, object b)
        {
            if (a == null || b == null)
            {
                return null;
            }
            if (a is string && b is string)
            {
                return (string)a + (string)b;
            }
            a = a is string ? Number((string)a) : a;
            b = b is string ? Number((string)b) : b;
            if (a is long && b is long)
            {
                return (long)a + (long)b;
            }
            return System.Convert.ToDouble(a, CultureInfo.InvariantCulture) + System.Convert.ToDouble(b, CultureInfo.InvariantCulture);
        }

        private static object Number(string s)
        {
            long l;
            return long.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out l) ? l : (object)double.Parse(s.Trim(), CultureInfo.InvariantCulture);
        }

        private static DateTime Date(object v)
        {
            DateTime d;
            if (v is DateTime)
            {
                return (DateTime)v;
            }
            if (DateTime.TryParse(Str(v), CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out d) || DateTime.TryParse(Str(v), CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out d))
            {
                return d;
            }
            throw new FormatException(string.Format("Conversion failed when converting date and/or time from character string '{0}'.", v));
        }
        #endregion

        #region 类型
        /// <summary>
        /// SQL Server 类型名(可带长度)对应的 .NET 类型;不认识的为 null
        /// </summary>
        public static Type ClrType(string type)
        {
            switch ((type ?? "").Split('(')[0].Trim().ToLowerInvariant())
            {
                case "int": return typeof(int);
                case "smallint": return typeof(short);
                case "tinyint": return typeof(byte);
                case "bigint": return typeof(long);
                case "bit": return typeof(bool);
                case "decimal": case "numeric": case "money": case "smallmoney": return typeof(decimal);
                case "float": return typeof(double);
                case "real": return typeof(float);
                case "datetime": case "smalldatetime": case "date": case "datetime2": return typeof(DateTime);
                case "binary": case "varbinary": case "image": case "timestamp": return typeof(byte[]);
                case "char": case "varchar": case "nchar": case "nvarchar": case "ntext": case "uniqueidentifier": return typeof(string);
            }
            return null;
        }

        /// <summary>
        /// 按 CONVERT/CAST 把值转成 type(SQL Server 的类型名)的 .NET 值;无长度的 (n)(var)char 长 30
        /// </summary>
        public static object Convert(object v, string type)
        {
            Type t = ClrType(type);
            if (v == null || v is DBNull || t == null)
            {
                return v ?? DBNull.Value;
            }
            if (t == typeof(string))
            {
                // A datetime becomes yyyy-MM-dd HH:mm:ss.fff text in this stub, unlike SQL Server,
                // whose default style for CAST or CONVERT of datetime to a character type gives
                // month-name text of the form 'mon dd yyyy hh:miAM'.
                string s = v is DateTime ? ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss.fff") : v is bool ? ((bool)v ? "1" : "0") : Str(v);
                int len, open = type.IndexOf('(');
                len = open >= 0 ? (int.TryParse(type.Substring(open + 1).TrimEnd(')'), out len) ? len : int.MaxValue) : type.EndsWith("char") ? 30 : int.MaxValue;
                return s.Length > len ? s.Substring(0, len) : s;
            }
            if (t == typeof(DateTime))
            {
                return Date(v);
            }
            if (t == typeof(byte[]) || v.GetType() == t)
            {
                return v;
            }
            // The strings 'true' and 'false' fail number parsing here when converting to bit,
            // unlike SQL Server, which turns them into 1 and 0.
            v = v is string ? Number((string)v) : v;
            if (t == typeof(bool))
            {
                return System.Convert.ToDouble(v, CultureInfo.InvariantCulture) != 0;
            }
            if (t != typeof(decimal) && t != typeof(double) && t != typeof(float) && (v is double || v is decimal))
            {
                v = Math.Truncate(System.Convert.ToDecimal(v, CultureInfo.InvariantCulture));
            }
            return System.Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// .NET 值 -> SQLite 存的值(日期存成 yyyy-MM-dd HH:mm:ss.fff 文本,decimal 存成 REAL)
        /// </summary>
        public static object ToSqlite(object v)
        {
            switch (v)
            {
                case null: return DBNull.Value;
                case DateTime d: return d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
                // decimal, numeric and money values are stored as double in this stub, so digits
                // past double precision are lost, unlike SQL Server's exact decimal arithmetic.
                case decimal m: return (double)m;
                case float f: return (double)f;
                case bool b: return b ? 1L : 0L;
                case Enum e: return System.Convert.ToInt64(e);
                case Guid g: return g.ToString();
                case char c: return c.ToString();
            }
            return v;
        }
        #endregion
    }
}
