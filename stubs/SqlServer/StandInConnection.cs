// SQL Server stand-in: replaces the SQL Server that the project's T-SQL was written for. The data lives in SQLite
// (Microsoft.Data.Sqlite); each batch is parsed with ScriptDom, its control flow is run here and each data statement
// is rewritten into SQLite SQL (TSqlTranslator). Stored procedures are kept, as their T-SQL text, in table __procedures.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Transactions;
using Microsoft.Data.Sqlite;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using static SqlServerStandIn.TSqlTranslator;

namespace SqlServerStandIn
{
    /// <summary>
    /// 到替身数据库的一个打开的连接,说 T-SQL
    /// </summary>
    public sealed class StandInConnection : IDisposable
    {
        #region 内部类型
        /// <summary>
        /// 一个批处理、存储过程或动态 SQL 的执行范围:变量(名字带 @,值与声明的类型)、它建的 #临时表
        /// </summary>
        private sealed class Frame
        {
            public readonly Dictionary<string, KeyValuePair<string, object>> Vars = new Dictionary<string, KeyValuePair<string, object>>(StringComparer.OrdinalIgnoreCase);
            public readonly List<string> Temps = new List<string>();
            public object ScopeIdentity = DBNull.Value;
            public object ReturnValue;
            public bool Returned;
        }

        /// <summary>
        /// 存储过程的一个实参;Back 写回 OUTPUT 参数的值
        /// </summary>
        private sealed class Argument
        {
            public string Name;
            public object Value;
            public bool IsDefault;
            public Action<object> Back;
        }
        #endregion

        #region 字段
        private static readonly ConcurrentDictionary<string, TSqlScript> ParseCache = new ConcurrentDictionary<string, TSqlScript>();
        private readonly SqliteConnection _db;
        private readonly Dictionary<string, List<StandInColumn>> _schema = new Dictionary<string, List<StandInColumn>>(StringComparer.OrdinalIgnoreCase);
        private SqliteTransaction _tx;
        private bool _inTx;
        private DataSet _results;
        private int _rows;
        private long _rowCount;
        private object _identity = DBNull.Value;
        private Ambient _ambient;
        private static readonly ConcurrentDictionary<string, Ambient> Scopes = new ConcurrentDictionary<string, Ambient>();
        #endregion

        #region 连接与事务
        /// <summary>
        /// 打开 SQLite 连接字符串(如 "Data Source=hsexam.db")所指的库:WAL、忙等 30 秒、注册 T-SQL 函数
        /// </summary>
        public StandInConnection(string connectionString)
        {
            Transaction scope = Transaction.Current;
            string key = scope == null ? null : scope.TransactionInformation.LocalIdentifier + "|" + connectionString;
            if (key != null && Scopes.TryGetValue(key, out _ambient))
            {
                _db = _ambient.Db;
                _tx = _ambient.Tx;
                return;
            }
            _db = new SqliteConnection(connectionString);
            _db.Open();
            TSqlFunctions.Register(_db);
            // A write that waits over 30 seconds for another connection's lock fails with SQLite's
            // busy error; SQL Server keeps waiting for the lock until the command times out.
            Sqlite("PRAGMA busy_timeout = 30000; PRAGMA journal_mode = WAL; PRAGMA synchronous = NORMAL; CREATE TABLE IF NOT EXISTS __procedures (Name TEXT PRIMARY KEY COLLATE NOCASE, Body TEXT)");
            if (key != null)
            {
                _ambient = Scopes[key] = new Ambient { Key = key, Db = _db, Tx = _tx = _db.BeginTransaction(false) };
                scope.EnlistVolatile(_ambient, EnlistmentOptions.None);
            }
        }

        /// <summary>
        /// 开始事务。如 SQL Server 的 READ COMMITTED:读不锁库,第一条写语句才开始 SQLite 的写事务
        /// </summary>
        public void BeginTransaction()
        {
            _inTx = true;
        }

        public void Commit()
        {
            if (_tx != null && _ambient == null)
            {
                _tx.Commit();
            }
            Rollback();
        }

        public void Rollback()
        {
            if (_tx != null && _ambient == null)
            {
                _tx.Dispose();
                _tx = null;
            }
            _inTx = false;
        }

        public bool InTransaction
        {
            get { return _inTx; }
        }

        /// <summary>
        /// 写之前调用:在事务里就取得写锁
        /// </summary>
        private void Write()
        {
            if (_inTx && _tx == null)
            {
                _tx = _db.BeginTransaction(false);
            }
        }

        public void Dispose()
        {
            Rollback();
            if (_ambient == null)
            {
                _db.Dispose();
            }
        }

        /// <summary>
        /// TransactionScope 里:同一个库的连接共用一个 SQLite 连接与写事务(SQL Server 把它们登记进同一个事务),
        /// 连接的 Commit/Rollback 不结束它,范围完成时提交,否则回滚
        /// </summary>
        private sealed class Ambient : ISinglePhaseNotification
        {
            public string Key;
            public SqliteConnection Db;
            public SqliteTransaction Tx;

            public void Prepare(PreparingEnlistment e)
            {
                e.Prepared();
            }

            public void Commit(Enlistment e)
            {
                End(true);
                e.Done();
            }

            public void Rollback(Enlistment e)
            {
                End(false);
                e.Done();
            }

            public void InDoubt(Enlistment e)
            {
                Rollback(e);
            }

            public void SinglePhaseCommit(SinglePhaseEnlistment e)
            {
                End(true);
                e.Committed();
            }

            private void End(bool commit)
            {
                Ambient a;
                Scopes.TryRemove(Key, out a);
                if (commit)
                {
                    Tx.Commit();
                }
                Tx.Dispose();
                Db.Dispose();
            }
        }
        #endregion

        #region 执行
        /// <summary>
        /// 执行 T-SQL 批处理文本(可含多条语句与 GO 行)或存储过程(名字可带 dbo.)。
        /// Output/InputOutput 参数写回变量的最终值,ReturnValue 参数得到 RETURN 的值;
        /// 返回全部结果集;rowsAffected 为 INSERT/UPDATE/DELETE 改动的行数之和(没有时为 -1)
        /// </summary>
        public DataSet Execute(string commandText, CommandType commandType, IEnumerable<IDataParameter> parameters, out int rowsAffected)
        {
            _results = new DataSet();
            _rows = -1;
            List<IDataParameter> ps = parameters.ToList();
            if (commandType == CommandType.StoredProcedure)
            {
                string name = commandText.Replace("[", "").Replace("]", "").Trim();
                // Schema and database prefixes are dropped, so dbo.P and x.P reach the same
                // procedure, unlike SQL Server, where each schema has its own.
                object ret = Call(name.Substring(name.LastIndexOf('.') + 1), ps.Where(p => p.Direction != ParameterDirection.ReturnValue).Select(p => new Argument
                {
                    Name = At(p.ParameterName),
                    Value = p.Value ?? DBNull.Value,
                    Back = p.Direction == ParameterDirection.Input ? null : (Action<object>)(v => p.Value = v)
                }).ToList());
                ps.Where(p => p.Direction == ParameterDirection.ReturnValue).ToList().ForEach(p => p.Value = ret);
            }
            else
            {
                // GO lines split the text into batches, each with fresh variables; SQL Server
                // itself rejects GO, which only client tools treat as a separator.
                foreach (TSqlBatch batch in Parse(commandText).Batches)
                {
                    Frame f = new Frame();
                    ps.ForEach(p => f.Vars[At(p.ParameterName)] = new KeyValuePair<string, object>(null, p.Value ?? DBNull.Value));
                    Run(batch.Statements, f);
                    ps.Where(p => p.Direction == ParameterDirection.Output || p.Direction == ParameterDirection.InputOutput).ToList().ForEach(p => p.Value = f.Vars[At(p.ParameterName)].Value);
                }
            }
            rowsAffected = _rows;
            return _results;
        }

        private static string At(string name)
        {
            return name.StartsWith("@") ? name : "@" + name;
        }

        private static TSqlScript Parse(string text)
        {
            IList<ParseError> errors;
            TSqlScript script = (TSqlScript)new TSql160Parser(true).Parse(new StringReader(text), out errors);
            if (errors.Count > 0)
            {
                // Errors here and elsewhere in this class are InvalidOperationException with SQL
                // Server's message text, not SqlException with an error number as SqlClient
                // raises.
                throw new InvalidOperationException(string.Join(Environment.NewLine, errors.Select(e => string.Format("Line {0}: {1}", e.Line, e.Message))));
            }
            return script;
        }
        #endregion

        #region 语句
        private void Run(IEnumerable<TSqlStatement> statements, Frame f)
        {
            foreach (TSqlStatement s in statements)
            {
                if (f.Returned)
                {
                    return;
                }
                Run(s, f);
            }
        }

        private void Run(TSqlStatement s, Frame f)
        {
            TSqlTranslator t = new TSqlTranslator(Columns);
            switch (s)
            {
                case SelectStatement sel:
                    Select(sel, f, t);
                    break;
                case InsertStatement _:
                case UpdateStatement _:
                case DeleteStatement _:
                    InsertSpecification ins = s is InsertStatement ? ((InsertStatement)s).InsertSpecification : null;
                    string sql = ins != null ? t.Insert(ins) : s is UpdateStatement ? t.Update(((UpdateStatement)s).UpdateSpecification) : t.Delete(((DeleteStatement)s).DeleteSpecification);
                    Write();
                    int n = NonQuery(sql, t, f);
                    _rows = Math.Max(_rows, 0) + n;
                    _rowCount = n;
                    if (n > 0 && ins != null && Columns(TableName(((NamedTableReference)ins.Target).SchemaObject)).Any(c => c.IsIdentity))
                    {
                        f.ScopeIdentity = _identity = Sqlite("SELECT last_insert_rowid()");
                    }
                    break;
                case DeclareVariableStatement d:
                    foreach (DeclareVariableElement v in d.Declarations)
                    {
                        f.Vars[v.VariableName.Value] = new KeyValuePair<string, object>(TypeName(v.DataType), DBNull.Value);
                        if (v.Value != null)
                        {
                            Assign(f, v.VariableName.Value, Eval(v.Value, f));
                        }
                    }
                    break;
                case SetVariableStatement set:
                    Assign(f, set.Variable.Name, Eval(set.Expression, f));
                    break;
                case IfStatement i:
                    if (Test(i.Predicate, f))
                    {
                        Run(i.ThenStatement, f);
                    }
                    else if (i.ElseStatement != null)
                    {
                        Run(i.ElseStatement, f);
                    }
                    break;
                case WhileStatement w:
                    while (!f.Returned && Test(w.Predicate, f))
                    {
                        Run(w.Statement, f);
                    }
                    break;
                case BeginEndBlockStatement b:
                    Run(b.StatementList.Statements, f);
                    break;
                case ReturnStatement r:
                    f.ReturnValue = r.Expression == null ? 0 : TSqlFunctions.Convert(Eval(r.Expression, f), "int");
                    f.Returned = true;
                    break;
                case ExecuteStatement e:
                    Exec(e.ExecuteSpecification, f);
                    break;
                case CreateTableStatement c:
                    if (TableName(c.SchemaObjectName).StartsWith("#"))
                    {
                        f.Temps.Add(TableName(c.SchemaObjectName));
                    }
                    Ddl(CreateTable(c, t));
                    break;
                case CreateViewStatement v:
                    Ddl("CREATE VIEW " + Quote(TableName(v.SchemaObjectName)) + (v.Columns.Count > 0 ? " (" + string.Join(", ", v.Columns.Select(c => Quote(c.Value))) + ")" : "") + " AS " + t.Query(v.SelectStatement.QueryExpression));
                    break;
                case CreateProcedureStatement p:
                    // INSERT OR REPLACE lets CREATE PROCEDURE overwrite a procedure of the same
                    // name, where SQL Server reports that the object already exists.
                    Ddl(string.Format("INSERT OR REPLACE INTO __procedures (Name, Body) VALUES ({0}, {1})", Literal(p.ProcedureReference.Name.BaseIdentifier.Value),
                        Literal(string.Concat(p.ScriptTokenStream.Skip(p.FirstTokenIndex).Take(p.LastTokenIndex - p.FirstTokenIndex + 1).Select(k => k.Text)))));
                    break;
                case DropTableStatement dt:
                    // Always IF EXISTS: dropping a missing table succeeds here, while SQL Server's
                    // plain DROP TABLE fails.
                    dt.Objects.ToList().ForEach(o => Ddl("DROP TABLE IF EXISTS " + Quote(TableName(o))));
                    break;
                // SET options such as NOCOUNT, PRINT and CREATE INDEX do nothing here: row counts
                // are still returned, no message is sent and no index, nor a UNIQUE index rule, is
                // made, unlike SQL Server.
                case PredicateSetStatement _:
                case PrintStatement _:
                case CreateIndexStatement _:
                    break;
                // Any other statement, such as BEGIN TRANSACTION, TRY...CATCH or ALTER TABLE,
                // throws here though SQL Server runs it.
                default:
                    throw new NotSupportedException(s.GetType().Name);
            }
        }

        private void Select(SelectStatement s, Frame f, TSqlTranslator t)
        {
            string sql = t.Query(s.QueryExpression);
            if (s.Into != null)
            {
                // SELECT ... INTO #t:建表并填入
                string name = TableName(s.Into);
                if (name.StartsWith("#"))
                {
                    f.Temps.Add(name);
                }
                Write();
                NonQuery("CREATE " + (name.StartsWith("#") ? "TEMP " : "") + "TABLE " + Quote(name) + " AS " + sql, t, f);
                _schema.Clear();
                _rowCount = (long)Sqlite("SELECT count(*) FROM " + Quote(name));
                return;
            }
            DataTable table = Read(Command(sql, t, f));
            _rowCount = table.Rows.Count;
            QuerySpecification q = s.QueryExpression as QuerySpecification;
            if (q != null && q.SelectElements[0] is SelectSetVariable)
            {
                // SELECT @v = ...:取最后一行的值
                for (int i = 0; table.Rows.Count > 0 && i < q.SelectElements.Count; i++)
                {
                    Assign(f, ((SelectSetVariable)q.SelectElements[i]).Variable.Name, table.Rows[table.Rows.Count - 1][i]);
                }
                return;
            }
            table.TableName = "Table" + (_results.Tables.Count == 0 ? "" : _results.Tables.Count.ToString());
            _results.Tables.Add(table);
        }

        private void Ddl(string sql)
        {
            Write();
            Sqlite(sql);
            _schema.Clear();
        }

        /// <summary>
        /// CREATE TABLE:IDENTITY 列成为 INTEGER PRIMARY KEY AUTOINCREMENT,字符列不分大小写,其余保留声明的类型
        /// </summary>
        private static string CreateTable(CreateTableStatement c, TSqlTranslator t)
        {
            string name = TableName(c.SchemaObjectName);
            ColumnDefinition identity = c.Definition.ColumnDefinitions.FirstOrDefault(d => d.IdentityOptions != null);
            List<string> parts = c.Definition.ColumnDefinitions.Select(d =>
            {
                string type = TypeName(d.DataType).Replace("(max)", "");
                if (d == identity)
                {
                    // IDENTITY seed and increment are dropped: AUTOINCREMENT takes the largest key
                    // used plus one, so IDENTITY(100, 10) gives 1, 2, 3 on a new table where SQL
                    // Server gives 100, 110, 120.
                    return Quote(d.ColumnIdentifier.Value) + " INTEGER PRIMARY KEY AUTOINCREMENT";
                }
                // NOCASE folds only ASCII letters, so other letters compare case-sensitively here,
                // while SQL Server's case-insensitive collations fold them too.
                return Quote(d.ColumnIdentifier.Value) + " " + type + (TSqlFunctions.ClrType(type) == typeof(string) || type == "text" ? " COLLATE NOCASE" : "")
                    + string.Concat(d.Constraints.Select(k => k is NullableConstraintDefinition && !((NullableConstraintDefinition)k).Nullable ? " NOT NULL"
                        : k is UniqueConstraintDefinition ? (((UniqueConstraintDefinition)k).IsPrimaryKey && identity == null ? " PRIMARY KEY" : " UNIQUE") : ""))
                    + (d.DefaultConstraint == null ? "" : " DEFAULT (" + t.Expr(d.DefaultConstraint.Expression) + ")");
            }).ToList();
            // Only UNIQUE and PRIMARY KEY table constraints are copied, as with the column
            // constraints above; CHECK and FOREIGN KEY constraints, which SQL Server enforces, are
            // dropped.
            foreach (UniqueConstraintDefinition u in c.Definition.TableConstraints.OfType<UniqueConstraintDefinition>())
            {
                List<string> cols = u.Columns.Select(x => x.Column.MultiPartIdentifier.Identifiers.Last().Value).ToList();
                if (identity == null || cols.Count != 1 || !string.Equals(cols[0], identity.ColumnIdentifier.Value, StringComparison.OrdinalIgnoreCase))
                {
                    // With an IDENTITY column, a primary key on other columns becomes UNIQUE,
                    // which accepts NULLs where SQL Server's primary key does not.
                    parts.Add((u.IsPrimaryKey && identity == null ? "PRIMARY KEY (" : "UNIQUE (") + string.Join(", ", cols.Select(Quote)) + ")");
                }
            }
            return "CREATE " + (name.StartsWith("#") ? "TEMP " : "") + "TABLE " + Quote(name) + " (" + string.Join(", ", parts) + ")";
        }
        #endregion

        #region 存储过程与 EXEC
        private void Exec(ExecuteSpecification spec, Frame f)
        {
            ExecutableStringList strings = spec.ExecutableEntity as ExecutableStringList;
            if (strings != null)
            {
                // EXEC('...' + @sql):动态 SQL 在自己的范围里执行,看不到调用者的变量
                Invoke(new List<ProcedureParameter>(), Statements(string.Concat(strings.Strings.Select(v => TSqlFunctions.Str(Eval(v, f))))), new List<Argument>());
                return;
            }
            ExecutableProcedureReference proc = (ExecutableProcedureReference)spec.ExecutableEntity;
            object ret = Call(proc.ProcedureReference.ProcedureReference.Name.BaseIdentifier.Value, proc.Parameters.Select(p => new Argument
            {
                Name = p.Variable == null ? null : p.Variable.Name,
                IsDefault = p.ParameterValue is DefaultLiteral,
                Value = p.ParameterValue is DefaultLiteral ? null : Eval(p.ParameterValue, f),
                Back = p.IsOutput && p.ParameterValue is VariableReference ? (Action<object>)(v => Assign(f, ((VariableReference)p.ParameterValue).Name, v)) : null
            }).ToList());
            if (spec.Variable != null)
            {
                Assign(f, spec.Variable.Name, ret);
            }
        }

        private static List<TSqlStatement> Statements(string sql)
        {
            return Parse(sql).Batches.SelectMany(b => b.Statements).ToList();
        }

        /// <summary>
        /// 调用存储过程(或 sp_executesql),返回 RETURN 的值
        /// </summary>
        private object Call(string name, List<Argument> args)
        {
            if (string.Equals(name, "sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                IList<ProcedureParameter> defs = args.Count > 1 ? Procedure("CREATE PROCEDURE p " + args[1].Value + " AS RETURN").Parameters : new List<ProcedureParameter>();
                return Invoke(defs, Statements(TSqlFunctions.Str(args[0].Value)), args.Skip(2).ToList());
            }
            object body = Sqlite("SELECT Body FROM __procedures WHERE Name = " + Literal(name));
            if (body is DBNull)
            {
                throw new InvalidOperationException(string.Format("Could not find stored procedure '{0}'.", name));
            }
            ProcedureStatementBody proc = Procedure((string)body);
            return Invoke(proc.Parameters, proc.StatementList.Statements, args);
        }

        private static ProcedureStatementBody Procedure(string text)
        {
            return (ProcedureStatementBody)ParseCache.GetOrAdd(text, Parse).Batches[0].Statements[0];
        }

        /// <summary>
        /// 在新的范围里执行:参数按名或按位置取实参,没有时取默认值;结束时写回 OUTPUT 参数、删去 #临时表
        /// </summary>
        private object Invoke(IList<ProcedureParameter> parameters, IList<TSqlStatement> body, List<Argument> args)
        {
            Frame f = new Frame();
            List<Action> outputs = new List<Action>();
            for (int i = 0; i < parameters.Count; i++)
            {
                ProcedureParameter p = parameters[i];
                string pn = p.VariableName.Value;
                Argument a = args.FirstOrDefault(x => string.Equals(x.Name, pn, StringComparison.OrdinalIgnoreCase)) ?? (i < args.Count && args[i].Name == null ? args[i] : null);
                f.Vars[pn] = new KeyValuePair<string, object>(TypeName(p.DataType), DBNull.Value);
                // An OUTPUT parameter without a default may be left out here and starts as NULL;
                // SQL Server demands it like any parameter without a default.
                if (a == null && p.Value == null && p.Modifier != ParameterModifier.Output)
                {
                    throw new InvalidOperationException(string.Format("Procedure or function expects parameter '{0}', which was not supplied.", pn));
                }
                Assign(f, pn, a != null && !a.IsDefault ? a.Value : p.Value != null ? Eval(p.Value, f) : DBNull.Value);
                if (a != null && a.Back != null && p.Modifier == ParameterModifier.Output)
                {
                    outputs.Add(() => a.Back(f.Vars[pn].Value));
                }
            }
            try
            {
                Run(body, f);
            }
            finally
            {
                f.Temps.ForEach(t => Ddl("DROP TABLE IF EXISTS temp." + Quote(t)));
            }
            outputs.ForEach(o => o());
            return f.ReturnValue ?? 0;
        }
        #endregion

        #region 变量与求值
        private void Assign(Frame f, string name, object value)
        {
            Lookup(f, name);
            string type = f.Vars[name].Key;
            f.Vars[name] = new KeyValuePair<string, object>(type, type == null ? value ?? DBNull.Value : TSqlFunctions.Convert(value, type));
        }

        private object Lookup(Frame f, string name)
        {
            switch (name.ToUpperInvariant())
            {
                // @@ROWCOUNT changes here only after SELECT, INSERT, UPDATE, DELETE and SELECT
                // INTO; SQL Server also sets it after other statements, for instance to 1 after
                // SET @v = 5.
                case "@@ROWCOUNT": return _rowCount;
                case "@@IDENTITY": return _identity;
                case "@@SCOPE_IDENTITY": return f.ScopeIdentity;
                // @@ERROR is always 0 here; SQL Server gives the error number of the previous
                // statement.
                case "@@ERROR": return 0;
                // 0 or 1, following only BeginTransaction; SQL Server counts nested BEGIN
                // TRANSACTION levels and also a transaction the connection is enlisted in.
                case "@@TRANCOUNT": return _inTx ? 1 : 0;
            }
            if (!f.Vars.ContainsKey(name))
            {
                throw new InvalidOperationException(string.Format("Must declare the scalar variable \"{0}\".", name));
            }
            return f.Vars[name].Value;
        }

        private object Eval(ScalarExpression e, Frame f)
        {
            if (e is VariableReference)
            {
                return Lookup(f, ((VariableReference)e).Name);
            }
            TSqlTranslator t = new TSqlTranslator(Columns);
            return Sqlite("SELECT " + t.Expr(e), t, f);
        }

        private bool Test(BooleanExpression b, Frame f)
        {
            TSqlTranslator t = new TSqlTranslator(Columns);
            return (long)Sqlite("SELECT CASE WHEN " + t.Bool(b) + " THEN 1 ELSE 0 END", t, f) == 1;
        }
        #endregion

        #region SQLite
        private SqliteCommand Command(string sql, TSqlTranslator t, Frame f)
        {
            SqliteCommand c = _db.CreateCommand();
            c.CommandText = sql;
            c.Transaction = _tx;
            for (int i = 0; t != null && i < t.Variables.Count; i++)
            {
                c.Parameters.AddWithValue("@p" + i, TSqlFunctions.ToSqlite(Lookup(f, t.Variables[i])));
            }
            return c;
        }

        private object Sqlite(string sql, TSqlTranslator t = null, Frame f = null)
        {
            using (SqliteCommand c = Command(sql, t, f))
            {
                return c.ExecuteScalar() ?? DBNull.Value;
            }
        }

        private int NonQuery(string sql, TSqlTranslator t, Frame f)
        {
            using (SqliteCommand c = Command(sql, t, f))
            {
                return c.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 表的列(PRAGMA table_info),按连接缓存,DDL 后清空
        /// </summary>
        private List<StandInColumn> Columns(string table)
        {
            List<StandInColumn> cols;
            if (!_schema.TryGetValue(table, out cols))
            {
                DataTable info = Read(Command("PRAGMA table_info(" + Quote(table) + ")", null, null));
                _schema[table] = cols = info.Rows.Cast<DataRow>().Select(r => new StandInColumn { Name = (string)r["name"], Type = (string)r["type"], IsIdentity = (string)r["type"] == "INTEGER" && (int)r["pk"] == 1 }).ToList();
            }
            return cols;
        }

        /// <summary>
        /// 读出结果集。列的类型取声明的类型;没有声明时按值定:装得下 int 的整数为 Int32,yyyy-MM-dd HH:mm:ss.fff 文本为 DateTime
        /// </summary>
        private static DataTable Read(SqliteCommand c)
        {
            DataTable table = new DataTable();
            using (c)
            using (SqliteDataReader r = c.ExecuteReader())
            {
                List<object[]> rows = new List<object[]>();
                Type[] types = Enumerable.Range(0, r.FieldCount).Select(i => new[] { "INTEGER", "REAL", "TEXT", "BLOB" }.Contains(r.GetDataTypeName(i)) ? null : TSqlFunctions.ClrType(r.GetDataTypeName(i))).ToArray();
                while (r.Read())
                {
                    object[] values = new object[r.FieldCount];
                    r.GetValues(values);
                    rows.Add(values);
                }
                for (int i = 0; i < r.FieldCount; i++)
                {
                    List<object> values = rows.Select(v => v[i]).Where(v => !(v is DBNull)).ToList();
                    Type type = types[i] ?? (values.Count > 0 && values.All(v => v is string && Regex.IsMatch((string)v, @"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3}$")) ? typeof(DateTime)
                        : values.Any(v => v is string) ? typeof(string) : values.Any(v => v is double) ? typeof(double)
                        : values.Any(v => v is long) ? (values.All(v => !(v is long) || (long)v == (int)(long)v) ? typeof(int) : typeof(long))
                        : values.Any(v => v is byte[]) ? typeof(byte[]) : typeof(string));
                    string name = r.GetName(i);
                    for (int k = 1; table.Columns.Contains(name); k++)
                    {
                        name = r.GetName(i) + k;
                    }
                    table.Columns.Add(name, type);
                }
                string[] sqlTypes = table.Columns.Cast<DataColumn>().Select(col => SqlType(col.DataType)).ToArray();
                table.BeginLoadData();
                foreach (object[] values in rows)
                {
                    table.Rows.Add(values.Select((v, i) => v is DBNull || v.GetType() == table.Columns[i].DataType ? v : TSqlFunctions.Convert(v, sqlTypes[i])).ToArray());
                }
                table.EndLoadData();
                table.AcceptChanges();
            }
            return table;
        }

        private static string SqlType(Type t)
        {
            return t == typeof(int) ? "int" : t == typeof(long) ? "bigint" : t == typeof(short) ? "smallint" : t == typeof(byte) ? "tinyint" : t == typeof(bool) ? "bit" : t == typeof(decimal) ? "decimal"
                : t == typeof(double) ? "float" : t == typeof(float) ? "real" : t == typeof(DateTime) ? "datetime" : t == typeof(string) ? "nvarchar(max)" : "varbinary";
        }
        #endregion

        #region 批量插入
        /// <summary>
        /// SqlBulkCopy 的写入:mappings 为空时源列按序号对应目标表的全部列;自增列的值由库生成
        /// </summary>
        internal void BulkInsert(string table, DataTable data, List<KeyValuePair<string, string>> mappings)
        {
            table = table.Replace("[", "").Replace("]", "");
            List<StandInColumn> cols = Columns(table.Substring(table.LastIndexOf('.') + 1));
            List<KeyValuePair<int, StandInColumn>> map = mappings.Count == 0 ? Enumerable.Range(0, data.Columns.Count).Select(i => new KeyValuePair<int, StandInColumn>(i, cols[i])).ToList()
                : mappings.Select(m => new KeyValuePair<int, StandInColumn>(data.Columns.IndexOf(m.Key), cols.First(c => string.Equals(c.Name, m.Value, StringComparison.OrdinalIgnoreCase)))).ToList();
            map.RemoveAll(m => m.Value.IsIdentity);
            string sql = string.Format("INSERT INTO {0} ({1}) VALUES ({2})", Quote(table.Substring(table.LastIndexOf('.') + 1)), string.Join(", ", map.Select(m => Quote(m.Value.Name))),
                string.Join(", ", map.Select((m, i) => m.Value.IsDate ? "tsql_convert('datetime', @p" + i + ")" : "@p" + i)));
            Write();
            foreach (DataRow row in data.Rows)
            {
                using (SqliteCommand c = Command(sql, null, null))
                {
                    for (int i = 0; i < map.Count; i++)
                    {
                        c.Parameters.AddWithValue("@p" + i, TSqlFunctions.ToSqlite(row[map[i].Key]));
                    }
                    c.ExecuteNonQuery();
                }
            }
        }
        #endregion
    }
}
