// Stand-in for DxbClient, the maker's unpublished data-access library: the members that HSExamBusiness calls,
// written from its callers. Every statement runs on the SQL Server stand-in (SqlServerStandIn.StandInConnection).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using SqlServerStandIn;

namespace DxbClient
{
    /// <summary>
    /// 数据库连接管理: 按配置名称取连接字符串
    /// </summary>
    public class ConnectionManager
    {
        private string _name;

        public ConnectionManager()
            : this(ConfigurationManager.AppSettings["DXBConfig"])
        {
        }

        public ConnectionManager(string name)
        {
            _name = name;
        }

        /// <summary>
        /// 连接字符串
        /// </summary>
        public string ConnectionString
        {
            get { return ConfigurationManager.ConnectionStrings[_name].ConnectionString; }
        }

        /// <summary>
        /// 打开一个连接
        /// </summary>
        internal StandInConnection Open()
        {
            return new StandInConnection(ConnectionString);
        }
    }

    /// <summary>
    /// 参数名称格式化
    /// </summary>
    public class FormatParameterName
    {
        public FormatParameterName()
        {
        }

        public FormatParameterName(ConnectionManager cm)
        {
        }

        /// <summary>
        /// SQL语句中的参数名称
        /// </summary>
        public string BuildSqlParameterName(string name)
        {
            return "@" + name;
        }

        /// <summary>
        /// 参数对象的名称
        /// </summary>
        public string GetParameterName(string name)
        {
            return "@" + name;
        }
    }

    /// <summary>
    /// 带事务的数据交换实例
    /// </summary>
    public interface IDataExchangeBridge : IDisposable
    {
        Collection<IDataParameter> QueryParameters { get; }
        IDataParameter CreateQueryParameter();
        DataTable GetSingleDataTable(string sql);
        void FillSingleDataTable(DataTable table, string sql);
        object ExecuteTransactionScalar(string sql);
        int ExecuteTransactionSql(string sql);
        void TransactionCommit();
        void TransactionRollback();
    }

    /// <summary>
    /// 数据交换桥
    /// </summary>
    public class DataExchangeBridge : IDataExchangeBridge
    {
        #region 实例
        private ConnectionManager _cm;
        private StandInConnection _conn;
        private Collection<IDataParameter> _queryParameters = new Collection<IDataParameter>();

        public DataExchangeBridge(ConnectionManager cm)
        {
            _cm = cm;
        }

        /// <summary>
        /// 获取带事务的实例
        /// </summary>
        public IDataExchangeBridge GetDxbInstance
        {
            get { return this; }
        }

        public Collection<IDataParameter> QueryParameters
        {
            get { return _queryParameters; }
        }

        public IDataParameter CreateQueryParameter()
        {
            return new SqlParameter();
        }

        private DataSet Run(string sql, out int rows)
        {
            if (_conn == null)
            {
                _conn = _cm.Open();
            }
            if (!_conn.InTransaction)
            {
                _conn.BeginTransaction();
            }
            List<IDataParameter> parameters = new List<IDataParameter>(_queryParameters);
            _queryParameters.Clear();
            return _conn.Execute(sql, CommandType.Text, parameters, out rows);
        }

        public DataTable GetSingleDataTable(string sql)
        {
            int rows;
            return FirstTable(Run(sql, out rows));
        }

        public void FillSingleDataTable(DataTable table, string sql)
        {
            table.Merge(GetSingleDataTable(sql), false, MissingSchemaAction.Add);
        }

        public object ExecuteTransactionScalar(string sql)
        {
            int rows;
            return Scalar(Run(sql, out rows));
        }

        public int ExecuteTransactionSql(string sql)
        {
            int rows;
            Run(sql, out rows);
            return rows;
        }

        public void TransactionCommit()
        {
            if (_conn != null && _conn.InTransaction)
            {
                _conn.Commit();
            }
        }

        public void TransactionRollback()
        {
            if (_conn != null && _conn.InTransaction)
            {
                _conn.Rollback();
            }
        }

        public void Dispose()
        {
            if (_conn != null)
            {
                _conn.Dispose();
                _conn = null;
            }
        }
        #endregion

        #region 静态方法: 每次打开、执行、关闭
        /// <summary>
        /// 新的查询参数
        /// </summary>
        public static IDataParameter QueryParameter
        {
            get { return new SqlParameter(); }
        }

        private static DataSet Execute(ConnectionManager cm, string sql, CommandType type, IEnumerable<IDataParameter> parameters, out int rows)
        {
            using (StandInConnection conn = cm.Open())
            {
                return conn.Execute(sql, type, parameters ?? new IDataParameter[0], out rows);
            }
        }

        private static DataSet Execute<T>(string sql, CommandType type, Collection<T> parameters, out int rows)
            where T : IDataParameter
        {
            List<IDataParameter> list = new List<IDataParameter>();
            if (parameters != null)
            {
                foreach (T p in parameters)
                {
                    list.Add(p);
                }
            }
            return Execute(new ConnectionManager(), sql, type, list, out rows);
        }

        private static DataTable FirstTable(DataSet ds)
        {
            if (ds.Tables.Count == 0)
            {
                return new DataTable();
            }
            DataTable dt = ds.Tables[0];
            ds.Tables.Remove(dt);
            return dt;
        }

        private static object Scalar(DataSet ds)
        {
            DataTable dt = FirstTable(ds);
            return dt.Rows.Count > 0 && dt.Columns.Count > 0 ? dt.Rows[0][0] : null;
        }

        public static DataTable ExecuteDataTable(string sql)
        {
            return ExecuteDataTable<IDataParameter>(sql, CommandType.Text, null);
        }

        public static DataTable ExecuteDataTable<T>(string sql, CommandType type, Collection<T> parameters)
            where T : IDataParameter
        {
            int rows;
            return FirstTable(Execute(sql, type, parameters, out rows));
        }

        public static DataTable FillDataTable(string sql)
        {
            return ExecuteDataTable(sql);
        }

        public static DataSet ExecuteDataSet(string[] sqls)
        {
            DataSet ds = new DataSet();
            foreach (string sql in sqls)
            {
                ds.Tables.Add(ExecuteDataTable(sql));
            }
            return ds;
        }

        public static int ExecuteSql(string sql)
        {
            return ExecuteSql<IDataParameter>(sql, CommandType.Text, null);
        }

        public static int ExecuteSql<T>(string sql, CommandType type, Collection<T> parameters)
            where T : IDataParameter
        {
            int rows;
            Execute(sql, type, parameters, out rows);
            return rows;
        }

        public static object ExecuteScalar(string sql)
        {
            int rows;
            return Scalar(Execute(new ConnectionManager(), sql, CommandType.Text, null, out rows));
        }

        /// <summary>
        /// 默认连接上的批量复制
        /// </summary>
        public static SqlBulkCopy CreateSqlBulkCopy(SqlBulkCopyOptions options)
        {
            return new SqlBulkCopy(new ConnectionManager().ConnectionString, options);
        }
        #endregion
    }
}
