/*
 * Loads exam results through DataExchangeBridge's static helpers. Two lookups turn an archive code
 * or subject name into an ID, and three bulk-copy methods write result tables. One method empties
 * all three result tables, and one runs a stored procedure for a single student. The bulk inserts
 * and the procedure call report failure by returning false rather than throwing, and an empty
 * table counts as success.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlClient;
using DxbClient;

namespace HSExamBusiness.StudentAspirationManagement
{
    public class StudentExamResultHelper
    {
        /// <summary>
        /// 根据档案编号取得生源ID
        /// </summary>
        /// <param name="archiveCode">档案编号</param>
        /// <returns>生源ID</returns>
        #region 根据档案编号取得生源ID
        public string FinHighSchoolStudentIdByArchiveCode(string archiveCode)
        {
            // A null archive code is sent as an empty string. With no match the method returns
            // null; otherwise it returns the first row's StudentId, cast directly to string.
            string strSql = "select StudentId from HighSchoolStudent " +
                " where ArchiveCode = @ArchiveCode";
            Collection<SqlParameter> sps = new Collection<SqlParameter>();
            sps.Add(new SqlParameter("@ArchiveCode", archiveCode ?? string.Empty));
            DataTable dt = DataExchangeBridge.ExecuteDataTable(strSql, CommandType.Text, sps);
            return dt.Rows.Count > 0 ? (string)dt.Rows[0][0] : null;
        }
        #endregion


        /// <summary>
        /// 根据名称取得科目ID
        /// </summary>
        /// <param name="name">科目名称</param>
        /// <returns>科目ID</returns>
        #region 根据名称取得科目ID
        public string FinSubjectIdByName(string name)
        {
            string strSql = "select SubjectId from C_Subject " +
                " where CodeName = @CodeName";
            Collection<SqlParameter> sps = new Collection<SqlParameter>();
            sps.Add(new SqlParameter("@CodeName", name ?? string.Empty));
            DataTable dt = DataExchangeBridge.ExecuteDataTable(strSql, CommandType.Text, sps);
            // Unlike the lookup above, the ID is converted with ToString, so a non-string column
            // type is accepted. A null name is searched as an empty string.
            return dt.Rows.Count > 0 ? dt.Rows[0][0].ToString() : null;
        }
        #endregion

        #region 插入学生成绩明细
        public bool InsertStudentExamResult(DataTable table)
        {
            // CheckConstraints has the server check table constraints during the copy. Once these
            // four mappings are added, only the mapped columns are copied, matched by name.
            SqlBulkCopy sqlBulkCopy = DataExchangeBridge.CreateSqlBulkCopy(SqlBulkCopyOptions.CheckConstraints);
            sqlBulkCopy.DestinationTableName = "StudentExamResult";
            sqlBulkCopy.ColumnMappings.Add("StudentId", "StudentId");
            sqlBulkCopy.ColumnMappings.Add("SubjectId", "SubjectId");
            sqlBulkCopy.ColumnMappings.Add("ExamResult", "ExamResult");
            sqlBulkCopy.ColumnMappings.Add("ExamScore", "ExamScore");
            // BatchSize equals the row count, so the whole table goes in one batch. An empty table
            // skips the copy and returns true, and any exception from WriteToServer becomes false.
            sqlBulkCopy.BatchSize = table.Rows.Count;

            if (table.Rows.Count != 0)
            {
                try
                {
                    sqlBulkCopy.WriteToServer(table);
                }
                catch (Exception)
                {

                    return false;
                }
            }

            return true;
        }
        #endregion

        #region 插入学生成绩总表
        public bool InsertStudentScore(DataTable table)
        {
            SqlBulkCopy sqlBulkCopy = DataExchangeBridge.CreateSqlBulkCopy(SqlBulkCopyOptions.CheckConstraints);
            // With no ColumnMappings, source columns map to StudentScore by position, so the
            // DataTable's column order must follow the destination table.
            sqlBulkCopy.DestinationTableName = "StudentScore";
            sqlBulkCopy.BatchSize = table.Rows.Count;

            if (table.Rows.Count != 0)
            {
                try
                {
                    sqlBulkCopy.WriteToServer(table);
                }
                catch (Exception)
                {

                    return false;
                }
            }

            return true;
        }
        #endregion

        #region 删除学生成绩
        /// <summary>
        /// 删除学生成绩
        /// </summary>
        public void DelStudentExamResult()
        {
            // Sends three DELETE statements with no WHERE clause in one batch, emptying
            // StudentScore, StudentExamResult and StudentExamResultSummary.
            string sqlStr = string.Format("delete from StudentScore " +
                " delete from StudentExamResult " +
                " delete from StudentExamResultSummary ");

            DataExchangeBridge.ExecuteSql(sqlStr);
        }
        #endregion


        #region 插入学生成绩总结表(必须是StudentExamResultSummary))
        public bool InsertStudentExamResultSummary(DataTable table)
        {
            SqlBulkCopy sqlBulkCopy = DataExchangeBridge.CreateSqlBulkCopy(SqlBulkCopyOptions.CheckConstraints);
            // Follows the same pattern as InsertStudentScore: columns are copied by position, in
            // one batch, and any exception becomes false.
            sqlBulkCopy.DestinationTableName = "StudentExamResultSummary";
            sqlBulkCopy.BatchSize = table.Rows.Count;

            if (table.Rows.Count != 0)
            {
                try
                {
                    sqlBulkCopy.WriteToServer(table);
                }
                catch (Exception)
                {

                    return false;
                }
            }

            return true;
        }
        #endregion

        public bool UpdateSubjectOrderScore(string studentId,string archiveCode )
        {
            // EXECUTE passes @ArchiveCode and @StudentId positionally, so their order here must
            // match the procedure's parameter order. Null IDs become empty strings, the returned
            // table is discarded, and any exception becomes false.
            string strEvaluate = "EXECUTE ehsMakeStudentEvaluate2 @ArchiveCode,@StudentId";
            Collection<SqlParameter> sps = new Collection<SqlParameter>();
            sps.Add(new SqlParameter("@ArchiveCode", archiveCode ?? string.Empty));
            sps.Add(new SqlParameter("@StudentId", studentId ?? string.Empty));


            try
            {
                DataExchangeBridge.ExecuteDataTable(strEvaluate, CommandType.Text, sps);

            }
            catch (Exception)
            {

                return false;
            }

            return true;
        }
    }

   
}
