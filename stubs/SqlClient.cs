// Replaces the members of System.Data.SqlClient (SqlParameter, SqlBulkCopy, SqlBulkCopyOptions, SqlBulkCopyColumnMappingCollection)
// that the project calls: the real client speaks only to a real SQL Server, these work on the SQL Server stand-in.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using SqlServerStandIn;

namespace System.Data.SqlClient
{
    /// <summary>
    /// 命令参数
    /// </summary>
    public sealed class SqlParameter : DbParameter
    {
        public SqlParameter()
        {
            Direction = ParameterDirection.Input;
            DbType = DbType.String;
        }

        public SqlParameter(string parameterName, object value)
            : this()
        {
            ParameterName = parameterName;
            Value = value;
        }

        public override DbType DbType { get; set; }
        public override ParameterDirection Direction { get; set; }
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; }
        public override int Size { get; set; }
        public override string SourceColumn { get; set; }
        public override bool SourceColumnNullMapping { get; set; }
        public override object Value { get; set; }

        /// <summary>
        /// Fixed to String here; SqlClient's ResetDbType makes the type be inferred from Value
        /// again.
        /// </summary>
        public override void ResetDbType()
        {
            DbType = DbType.String;
        }
    }

    [Flags]
    public enum SqlBulkCopyOptions
    {
        Default = 0,
        CheckConstraints = 2
    }

    /// <summary>
    /// 源列到目标列的对应
    /// </summary>
    public sealed class SqlBulkCopyColumnMappingCollection
    {
        internal readonly List<KeyValuePair<string, string>> Items = new List<KeyValuePair<string, string>>();

        public void Add(string sourceColumn, string destinationColumn)
        {
            Items.Add(new KeyValuePair<string, string>(sourceColumn, destinationColumn));
        }
    }

    /// <summary>
    /// 批量写入:一个事务里把 DataTable 的行插入目标表,有对应时按对应,否则按序号
    /// </summary>
    public sealed class SqlBulkCopy
    {
        private readonly string _connectionString;
        private readonly SqlBulkCopyColumnMappingCollection _mappings = new SqlBulkCopyColumnMappingCollection();

        /// <summary>
        /// copyOptions is ignored, so CheckConstraints has no effect here, unlike SqlClient.
        /// </summary>
        public SqlBulkCopy(string connectionString, SqlBulkCopyOptions copyOptions)
        {
            _connectionString = connectionString;
        }

        public string DestinationTableName { get; set; }
        /// <summary>
        /// Stored but never read: all rows go in one transaction, whereas SqlClient sends batches
        /// of this size.
        /// </summary>
        public int BatchSize { get; set; }

        public SqlBulkCopyColumnMappingCollection ColumnMappings
        {
            get { return _mappings; }
        }

        public void WriteToServer(DataTable table)
        {
            using (StandInConnection conn = new StandInConnection(_connectionString))
            {
                conn.BeginTransaction();
                conn.BulkInsert(DestinationTableName, table, _mappings.Items);
                conn.Commit();
            }
        }
    }
}
