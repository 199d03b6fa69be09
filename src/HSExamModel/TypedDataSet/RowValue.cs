/*
 * Holds the shared helpers behind every typed row and table here: Get reads a column with an
 * exact-type cast, and Identity sets up negative auto-increment keys.
 */
using System.Data;

namespace HSExamModel.TypedDataSet
{
    /// <summary>
    /// 强类型行取值：列值为 DBNull 时如设计器生成的代码一样抛出 StrongTypingException
    /// </summary>
    internal static class RowValue
    {
        internal static T Get<T>(DataRow row, string column)
        {
            if (row.IsNull(column))
            {
                throw new StrongTypingException(string.Format("The value for column '{0}' in table '{1}' is DBNull.", column, row.Table.TableName));
            }
            // The cast unboxes, so T must match the column's DataType exactly; reading a byte
            // column as int throws InvalidCastException.
            return (T)row[column];
        }

        /// <summary>
        /// 设为自增主键（同设计器：种子 -1，步长 -1）
        /// </summary>
        internal static DataColumn Identity(DataColumn column)
        {
            column.AutoIncrement = true;
            column.AutoIncrementSeed = -1;
            column.AutoIncrementStep = -1;
            return column;
        }
    }
}
