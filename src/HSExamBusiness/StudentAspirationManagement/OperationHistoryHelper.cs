/*
 * Writes rows to the OperationHistory table, with or without an account id, by formatting each
 * property into a quoted literal of an INSERT statement.
 */
using System;

using HSExamModel.StudentAspirationModel;
using DxbClient;

namespace HSExamBusiness.StudentAspirationManagement
{
    public class OperationHistoryHelper
    {
        /// <summary>
        /// Convert.ToString turns null into an empty string, and each single quote is doubled, so
        /// O'Brien becomes O''Brien and stays inside its literal.
        /// </summary>
        private static string ToSqlText(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        public void AddOperationHistory(OperationHistory operationHistory)
        {
            string cmdText = "insert into OperationHistory(StudentId,AccountId,OperateLog,OperateDataTime,OperateKind)  values  ('{0}','{1}','{2}','{3}','{4}')";
            cmdText = string.Format(cmdText, ToSqlText(operationHistory.StudentId), ToSqlText(operationHistory.AccountId), ToSqlText(operationHistory.OperateLog),
                ToSqlText(operationHistory.OperateDataTime), ToSqlText(operationHistory.OperateKind));
            DataExchangeBridge.ExecuteSql(cmdText);
        }

        public void AddOperationHistoryNoAccountId(OperationHistory operationHistory)
        {
            // AccountId is left out of the column list, so the row gets whatever the table
            // supplies for it.
            string cmdText = "insert into OperationHistory(StudentId,OperateLog,OperateDataTime,OperateKind)  values  ('{0}','{1}','{2}','{3}')";
            cmdText = string.Format(cmdText, ToSqlText(operationHistory.StudentId), ToSqlText(operationHistory.OperateLog),
                ToSqlText(operationHistory.OperateDataTime), ToSqlText(operationHistory.OperateKind));
            DataExchangeBridge.ExecuteSql(cmdText);
        }
    }
}
