// Stand-in for DxbClient.DataExchangeBridgeExtension, part of the maker's unpublished data-access library:
// loads and saves typed DataSets on the SQL Server stand-in, written from HSExamBusiness's callers.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using SqlServerStandIn;

namespace DxbClient.DataExchangeBridgeExtension
{
    /// <summary>
    /// 数据集各表的查询语句与参数
    /// </summary>
    public class SqlQueryString
    {
        private Dictionary<string, string> _sqlStrings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<string, object> _queryParameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// 表名 -> 查询语句(空串: 不加载该表)
        /// </summary>
        public Dictionary<string, string> SqlStrings
        {
            get { return _sqlStrings; }
        }

        /// <summary>
        /// "表名.参数名" -> 参数值
        /// </summary>
        public Dictionary<string, object> QueryParameters
        {
            get { return _queryParameters; }
        }

        public void AddParameter(string tableName, string parameterName, object value)
        {
            _queryParameters[string.Format("{0}.{1}", tableName, parameterName)] = value;
        }
    }

    /// <summary>
    /// 强类型数据集管理器
    /// </summary>
    public class TypedDataSetManager<T> : IDisposable
        where T : DataSet
    {
        /// <summary>
        /// 数据集ExtendedProperties中查询对象的键
        /// </summary>
        public static readonly string QueryObjectKey = "DxbClient.SqlQueryString";

        private T _dataSet;
        private ConnectionManager _cm = new ConnectionManager();

        public TypedDataSetManager(T dataSet)
        {
            _dataSet = dataSet;
        }

        public ConnectionManager ConnectionManager
        {
            get { return _cm; }
            set { _cm = value; }
        }

        /// <summary>
        /// 加载数据集的每张表
        /// </summary>
        public void BindData()
        {
            SqlQueryString query = _dataSet.ExtendedProperties[QueryObjectKey] as SqlQueryString;
            bool enforce = _dataSet.EnforceConstraints;
            _dataSet.EnforceConstraints = false;
            using (StandInConnection conn = _cm.Open())
            {
                foreach (DataTable table in _dataSet.Tables)
                {
                    string sql = null;
                    List<IDataParameter> parameters = new List<IDataParameter>();
                    if (query != null)
                    {
                        query.SqlStrings.TryGetValue(table.TableName, out sql);
                        foreach (KeyValuePair<string, object> p in query.QueryParameters)
                        {
                            if (p.Key.StartsWith(table.TableName + ".", StringComparison.OrdinalIgnoreCase))
                            {
                                parameters.Add(new SqlParameter("@" + p.Key.Substring(table.TableName.Length + 1), p.Value ?? DBNull.Value));
                            }
                        }
                    }
                    if (sql == null)
                    {
                        sql = string.Format("SELECT {0} FROM {1}", ColumnList(table.Columns, null), table.TableName);
                    }
                    if (sql.Length == 0)
                    {
                        continue;
                    }
                    int rows;
                    DataSet result = conn.Execute(sql, CommandType.Text, parameters, out rows);
                    table.BeginLoadData();
                    foreach (DataRow source in result.Tables[0].Rows)
                    {
                        object[] values = new object[table.Columns.Count];
                        foreach (DataColumn column in result.Tables[0].Columns)
                        {
                            DataColumn target = table.Columns[column.ColumnName];
                            if (target != null && source[column] != DBNull.Value)
                            {
                                values[target.Ordinal] = target.DataType == typeof(byte[]) ? source[column] : Convert.ChangeType(source[column], target.DataType);
                            }
                        }
                        table.LoadDataRow(values, LoadOption.OverwriteChanges);
                    }
                    table.EndLoadData();
                    table.AcceptChanges();
                }
            }
            _dataSet.EnforceConstraints = enforce;
        }

        /// <summary>
        /// 按主键写回新增、修改、删除的行, 返回写入的行数
        /// </summary>
        public int UpdateData()
        {
            int count = 0;
            using (StandInConnection conn = _cm.Open())
            {
                conn.BeginTransaction();
                try
                {
                    foreach (DataTable table in _dataSet.Tables)
                    {
                        if (table.GetChanges() == null)
                        {
                            continue;
                        }
                        int rows;
                        DataColumnCollection dbColumns = conn.Execute(string.Format("SELECT * FROM {0} WHERE 1 = 0", table.TableName), CommandType.Text, new IDataParameter[0], out rows).Tables[0].Columns;
                        foreach (DataRow row in table.Rows)
                        {
                            if (row.RowState != DataRowState.Unchanged)
                            {
                                count += WriteRow(conn, row, dbColumns);
                            }
                        }
                    }
                    conn.Commit();
                }
                catch
                {
                    conn.Rollback();
                    throw;
                }
            }
            _dataSet.AcceptChanges();
            return count;
        }

        private static int WriteRow(StandInConnection conn, DataRow row, DataColumnCollection dbColumns)
        {
            DataTable table = row.Table;
            List<IDataParameter> parameters = new List<IDataParameter>();
            List<string> names = new List<string>();
            DataRowVersion version = row.RowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Current;
            foreach (DataColumn column in table.Columns)
            {
                if (dbColumns.Contains(column.ColumnName))
                {
                    parameters.Add(new SqlParameter("@" + column.ColumnName, row[column, version]));
                    if (!column.AutoIncrement)
                    {
                        names.Add(column.ColumnName);
                    }
                }
            }
            StringBuilder where = new StringBuilder();
            foreach (DataColumn key in table.PrimaryKey)
            {
                where.AppendFormat("{0}{1} = @k_{1}", where.Length == 0 ? "" : " AND ", key.ColumnName);
                parameters.Add(new SqlParameter("@k_" + key.ColumnName, row.RowState == DataRowState.Added ? row[key] : row[key, DataRowVersion.Original]));
            }
            string sql;
            if (row.RowState == DataRowState.Added)
            {
                sql = string.Format("INSERT INTO {0} ({1}) VALUES ({2})", table.TableName, string.Join(", ", names), ColumnList(names, "@"));
                if (table.PrimaryKey.Length == 1 && table.PrimaryKey[0].AutoIncrement)
                {
                    sql += " SELECT SCOPE_IDENTITY()";
                }
            }
            else if (row.RowState == DataRowState.Modified)
            {
                StringBuilder set = new StringBuilder();
                foreach (string name in names)
                {
                    set.AppendFormat("{0}{1} = @{1}", set.Length == 0 ? "" : ", ", name);
                }
                sql = string.Format("UPDATE {0} SET {1} WHERE {2}", table.TableName, set, where);
            }
            else
            {
                sql = string.Format("DELETE FROM {0} WHERE {1}", table.TableName, where);
            }
            int rows;
            DataSet result = conn.Execute(sql, CommandType.Text, parameters, out rows);
            if (result.Tables.Count > 0)
            {
                DataColumn key = table.PrimaryKey[0];
                key.ReadOnly = false;
                row[key] = Convert.ChangeType(result.Tables[0].Rows[0][0], key.DataType);
            }
            return rows;
        }

        private static string ColumnList(System.Collections.IEnumerable columns, string prefix)
        {
            List<string> names = new List<string>();
            foreach (object column in columns)
            {
                names.Add(prefix + (column is DataColumn ? ((DataColumn)column).ColumnName : (string)column));
            }
            return string.Join(", ", names);
        }

        public void Dispose()
        {
        }
    }
}
