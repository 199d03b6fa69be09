/*
 * Inserts, updates, deletes and lists ReverseControl rows, each pairing a BatchCode with a
 * Deadline, by formatting SQL text and passing it to DxbClient.DataExchangeBridge.
 */
using HSExamModel.StudentAspirationModel;
using System;
using System.Data;

namespace HSExamBusiness.StudentAspirationManagement
{
    public class ReverseControlHelper
    {
        /// <summary>
        /// SQL文本转义
        /// </summary>
        private static string EscapeSql(object value)
        {
            // Doubles single quotes so the value stays inside the '...' literal it is placed in;
            // for example, a'b becomes a''b. A null value becomes an empty string.
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public int Add(ReverseControl model)
        {
            // BatchCode is written as a bare number, while Deadline is written as a quoted,
            // escaped literal. Deadline's text must therefore be a form the database can convert.
            string strSql = string.Format(@"INSERT INTO dbo.ReverseControl(BatchCode,
Deadline) 
VALUES({0},'{1}')",model.BatchCode,EscapeSql(model.Deadline));

            return DxbClient.DataExchangeBridge.ExecuteSql(strSql);
            
        }
        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public int Update(ReverseControl model)
        {
            string strSql = string.Format(@"UPDATE dbo.ReverseControl SET BatchCode={0},
Deadline='{1}' 
WHERE ControlId={2}",model.BatchCode,EscapeSql(model.Deadline),model.ControlId);

            return DxbClient.DataExchangeBridge.ExecuteSql(strSql);
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="controlId"></param>
        /// <returns></returns>
        public int Delete(int controlId)
        {
            string strSql = string.Format(@"DELETE FROM dbo.ReverseControl 
 WHERE ControlId={0}",controlId);

            return DxbClient.DataExchangeBridge.ExecuteSql(strSql);
        }
        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="controlId"></param>
        /// <returns></returns>
        public DataTable GetList(int controlId)
        {
            string strWhere = "SELECT R.*,B.BatchName FROM dbo.ReverseControl R LEFT JOIN Batch B ON B.BatchCode=R.BatchCode ";
            // A controlId of 0 returns every row, and any other value narrows the result to that
            // ControlId. The left join keeps rows whose BatchCode has no Batch, with BatchName
            // null.
            if (controlId != 0)
            {
                strWhere=strWhere+" WHERE R.ControlId="+controlId;

            }
            return DxbClient.DataExchangeBridge.ExecuteDataTable(strWhere);
        }
    }
}
