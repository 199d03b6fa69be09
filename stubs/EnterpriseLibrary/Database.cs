// Stand-in for Microsoft.Practices.EnterpriseLibrary.Data (Enterprise Library's Data Access Block, not served):
// DatabaseFactory and the Database members that DaoBase calls, running on the SQL Server stand-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using SqlServerStandIn;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    /// <summary>
    /// 按配置名称创建数据库对象
    /// </summary>
    public static class DatabaseFactory
    {
        public static Database CreateDatabase()
        {
            Configuration.DatabaseSettings settings = (Configuration.DatabaseSettings)ConfigurationManager.GetSection("dataConfiguration");
            return CreateDatabase(settings.DefaultDatabase);
        }

        public static Database CreateDatabase(string name)
        {
            // Always builds this single Database type from the connection string and ignores the
            // configured provider name, whereas the real factory picks a provider-specific
            // database such as SqlDatabase.
            return new Database(ConfigurationManager.ConnectionStrings[name].ConnectionString);
        }
    }

    /// <summary>
    /// 数据库: 每次执行打开、执行、关闭
    /// </summary>
    public class Database
    {
        private string _connectionString;

        public Database(string connectionString)
        {
            _connectionString = connectionString;
        }

        public DbCommand GetStoredProcCommand(string storedProcedureName)
        {
            // The returned command's own ExecuteNonQuery, ExecuteScalar and reader methods throw
            // NotSupportedException, unlike a SqlCommand from the real library, so it only runs
            // through this Database.
            return new StandInCommand(storedProcedureName, CommandType.StoredProcedure);
        }

        public DbCommand GetSqlStringCommand(string query)
        {
            return new StandInCommand(query, CommandType.Text);
        }

        public void AddInParameter(DbCommand command, string name, DbType dbType, object value)
        {
            // Always prepends "@", so a name that already starts with "@" becomes "@@name"; the
            // real SqlDatabase adds the prefix only when it is missing.
            SqlParameter p = new SqlParameter("@" + name, value ?? DBNull.Value);
            p.DbType = dbType;
            command.Parameters.Add(p);
        }

        public void AddOutParameter(DbCommand command, string name, DbType dbType, int size)
        {
            SqlParameter p = new SqlParameter("@" + name, DBNull.Value);
            p.DbType = dbType;
            p.Size = size;
            p.Direction = ParameterDirection.Output;
            command.Parameters.Add(p);
        }

        private DataSet Run(DbCommand command, out int rows)
        {
            List<IDataParameter> parameters = new List<IDataParameter>();
            foreach (IDataParameter p in command.Parameters)
            {
                parameters.Add(p);
            }
            using (StandInConnection conn = new StandInConnection(_connectionString))
            {
                return conn.Execute(command.CommandText, command.CommandType, parameters, out rows);
            }
        }

        public DataSet ExecuteDataSet(DbCommand command)
        {
            int rows;
            return Run(command, out rows);
        }

        public IDataReader ExecuteReader(DbCommand command)
        {
            // Runs the whole command and returns a reader over buffered results with the
            // connection already closed, unlike the real library, which returns a reader over an
            // open connection.
            return ExecuteDataSet(command).CreateDataReader();
        }

        public int ExecuteNonQuery(DbCommand command)
        {
            int rows;
            Run(command, out rows);
            return rows;
        }

        public object ExecuteScalar(DbCommand command)
        {
            DataSet ds = ExecuteDataSet(command);
            return ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0 ? ds.Tables[0].Rows[0][0] : null;
        }
    }

    /// <summary>
    /// 保存命令文本与参数的命令对象(连接在执行时才打开)
    /// </summary>
    internal class StandInCommand : DbCommand
    {
        private StandInParameterCollection _parameters = new StandInParameterCollection();

        public StandInCommand(string text, CommandType type)
        {
            CommandText = text;
            CommandType = type;
        }

        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get; set; }
        protected override DbTransaction DbTransaction { get; set; }
        protected override DbParameterCollection DbParameterCollection
        {
            get { return _parameters; }
        }

        public override void Cancel()
        {
        }

        public override void Prepare()
        {
        }

        protected override DbParameter CreateDbParameter()
        {
            return new SqlParameter();
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            throw new NotSupportedException("Run commands through Database.");
        }

        public override int ExecuteNonQuery()
        {
            throw new NotSupportedException("Run commands through Database.");
        }

        public override object ExecuteScalar()
        {
            throw new NotSupportedException("Run commands through Database.");
        }
    }

    /// <summary>
    /// 命令的参数集合
    /// </summary>
    internal class StandInParameterCollection : DbParameterCollection
    {
        private List<DbParameter> _items = new List<DbParameter>();

        public override int Count
        {
            get { return _items.Count; }
        }

        public override object SyncRoot
        {
            get { return _items; }
        }

        public override int Add(object value)
        {
            _items.Add((DbParameter)value);
            return _items.Count - 1;
        }

        public override void AddRange(Array values)
        {
            foreach (object value in values)
            {
                Add(value);
            }
        }

        public override void Clear()
        {
            _items.Clear();
        }

        public override bool Contains(object value)
        {
            return _items.Contains((DbParameter)value);
        }

        public override bool Contains(string value)
        {
            return IndexOf(value) >= 0;
        }

        public override void CopyTo(Array array, int index)
        {
            ((ICollection)_items).CopyTo(array, index);
        }

        public override IEnumerator GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        protected override DbParameter GetParameter(int index)
        {
            return _items[index];
        }

        protected override DbParameter GetParameter(string parameterName)
        {
            return _items[IndexOf(parameterName)];
        }

        public override int IndexOf(object value)
        {
            return _items.IndexOf((DbParameter)value);
        }

        public override int IndexOf(string parameterName)
        {
            return _items.FindIndex(p => string.Equals(p.ParameterName.TrimStart('@'), parameterName.TrimStart('@'), StringComparison.OrdinalIgnoreCase));
        }

        public override void Insert(int index, object value)
        {
            _items.Insert(index, (DbParameter)value);
        }

        public override void Remove(object value)
        {
            _items.Remove((DbParameter)value);
        }

        public override void RemoveAt(int index)
        {
            _items.RemoveAt(index);
        }

        public override void RemoveAt(string parameterName)
        {
            _items.RemoveAt(IndexOf(parameterName));
        }

        protected override void SetParameter(int index, DbParameter value)
        {
            _items[index] = value;
        }

        protected override void SetParameter(string parameterName, DbParameter value)
        {
            _items[IndexOf(parameterName)] = value;
        }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Data.Configuration
{
    /// <summary>
    /// 配置节 dataConfiguration
    /// </summary>
    public class DatabaseSettings : ConfigurationSection
    {
        [ConfigurationProperty("defaultDatabase")]
        public string DefaultDatabase
        {
            get { return (string)this["defaultDatabase"]; }
        }
    }
}
