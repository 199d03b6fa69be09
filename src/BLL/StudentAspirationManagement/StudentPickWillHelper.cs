/*
 * Wraps the pick workflow's database calls. Save runs caller-built SQL, and each other method
 * builds a SqlParameter list, runs a named stored procedure through
 * DataExchangeBridge.ExecuteDataTable and renames the returned table. Each method sets a fixed
 * table name, though ExportAll reuses Search's name. Arguments are passed as given with no null
 * replacement, and only Save catches exceptions.
 */
using System;
using DxbClient;
using System.Data;
using System.Collections.ObjectModel;
using System.Data.SqlClient;
namespace HSExamBusiness.StudentAspirationManagement
{
    public class PickWillHelper
    {
        #region 提交操作
        /// <summary>
        /// 执行提交的SQL语句
        /// </summary>
        /// <param name="sql">SQL语句</param>
        /// <returns>是否执行成功</returns>
        public bool Save(string sql)
        {
            // The SQL text runs exactly as passed. Any exception is reported only as false, so the
            // error detail does not reach the caller.
            try
            {
                DataExchangeBridge.ExecuteSql(sql);
            }
            catch (Exception)
            {
                
                return false;
            }

            return true;
        }
        #endregion

        #region 查询需挑选的学生信息
        public DataTable GetStudentWillPick(string zoneCode, string willCode,string batchCode,string order,string minScoreLevel)
        {
            DataTable dt = new DataTable();

            Collection<SqlParameter> sps = new Collection<SqlParameter>();
            // Each name must match a parameter of Luqu_GetStudentWill. willCode is sent as
            // @MatriculateTypeCode, and order and minScoreLevel are sent as strings.
            sps.Add(new SqlParameter("@ZoneCode", zoneCode));
            sps.Add(new SqlParameter("@MatriculateTypeCode", willCode));
            sps.Add(new SqlParameter("@BatchCode", batchCode));
            sps.Add(new SqlParameter("@Order", order));
            sps.Add(new SqlParameter("@MinScoreLevel", minScoreLevel));

            dt = DataExchangeBridge.ExecuteDataTable("Luqu_GetStudentWill", CommandType.StoredProcedure, sps);
            // The result always carries the name StudentWillPick, whatever name the procedure's
            // table had.
            dt.TableName = "StudentWillPick";

            return dt;
        }
        #endregion

        #region 查询需指定的学生信息
        public DataTable GetSpecifyStudentWillPick(string willCode,string archiveCode)
        {
            DataTable dt = new DataTable();

            Collection<SqlParameter> sps = new Collection<SqlParameter>();
            // Here willCode is again sent as @MatriculateTypeCode, paired with a single archive
            // code.
            sps.Add(new SqlParameter("@MatriculateTypeCode", willCode));
            sps.Add(new SqlParameter("@ArchiveCode", archiveCode));

            dt = DataExchangeBridge.ExecuteDataTable("Luqu_GetStudentWillByArchiveCode", CommandType.StoredProcedure, sps);
            dt.TableName = "SpecifyStudentWillPick";

            return dt;
        }
        #endregion

        #region 查找已经挑选的学生信息
        public DataTable GetPickUpList()
        {
            DataTable dt = new DataTable();

            // No parameters are added, but the empty collection is still passed to
            // ExecuteDataTable.
            Collection<SqlParameter> sps = new Collection<SqlParameter>();
              
            dt = DataExchangeBridge.ExecuteDataTable("Luqu_GetPickUpList", CommandType.StoredProcedure, sps);
            dt.TableName = "GetPickUpList";

            return dt;
        }
        #endregion

        #region 获取我挑的学生信息
        public DataTable GetMyPickList(int accountId,int typeId)
        {
            DataTable dt = new DataTable();

            Collection<SqlParameter> sps = new Collection<SqlParameter>();
            // accountId and typeId are int variables, so they bind to SqlParameter(string,
            // object). A literal 0 in their place would select the SqlDbType overload instead.
            sps.Add(new SqlParameter("@AccountId", accountId));
            sps.Add(new SqlParameter("@TypeId", typeId));      
            dt = DataExchangeBridge.ExecuteDataTable("Luqu_GetMyPickList", CommandType.StoredProcedure, sps);
            dt.TableName = "GetMyPickList";

            return dt;
        }
        #endregion

        #region 通过PickNo获取挑的学生
        public DataTable GetWillListByPickNo(string pickNo)
        {
            DataTable dt = new DataTable();

            Collection<SqlParameter> sps = new Collection<SqlParameter>();
            sps.Add(new SqlParameter("@PickNo", pickNo));        
            dt = DataExchangeBridge.ExecuteDataTable("Luqu_GetWillListByPickNo", CommandType.StoredProcedure, sps);
            dt.TableName = "GetWillListByPickNo";

            return dt;
        }
        #endregion

        #region 获取待审批的列表
        public DataTable GetAuditListByTypeId(int typeId, string willCode)
        {
            DataTable dt = new DataTable();

            Collection<SqlParameter> sps = new Collection<SqlParameter>();
            sps.Add(new SqlParameter("@TypeId", typeId));
            // Here willCode is sent as @HighSchoolMatriculateTypeCode, not the
            // @MatriculateTypeCode name used by GetStudentWillPick.
            sps.Add(new SqlParameter("@HighSchoolMatriculateTypeCode", willCode)); 
            dt = DataExchangeBridge.ExecuteDataTable("Luqu_GetAuditListByTypeId", CommandType.StoredProcedure, sps);
            dt.TableName = "GetAuditListByTypeId";

            return dt;
        }
        #endregion

        #region 获取审核的列表
        public DataTable GetAuditWillListByPickNo(string pickNo, int status)
        {
            DataTable dt = new DataTable();

            Collection<SqlParameter> sps = new Collection<SqlParameter>();
            sps.Add(new SqlParameter("@PickNo", pickNo));
            // status is an int here, whereas Search and ExportAll send their status as a string.
            sps.Add(new SqlParameter("@Status", status));
            dt = DataExchangeBridge.ExecuteDataTable("Luqu_GetAuditWillListByPickNo", CommandType.StoredProcedure, sps);
            dt.TableName = "GetAuditWillListByPickNo";

            return dt;
        }
        #endregion

        #region 计算各高中录取学生,获取学生应答录取人数
        public DataTable StasticSchoolPick(string willCode)
        {
            DataTable dt = new DataTable();

            Collection<SqlParameter> sps = new Collection<SqlParameter>();
            // The whole statistic is computed by Luqu_StasticSchoolPick from one admission type
            // code; this method only names the result.
            sps.Add(new SqlParameter("@HighSchoolMatriculateTypeCode", willCode)); 
            dt = DataExchangeBridge.ExecuteDataTable("Luqu_StasticSchoolPick", CommandType.StoredProcedure, sps);
            dt.TableName = "StasticSchoolPick";

            return dt;
        }
        #endregion

        #region 查询
        /// <summary>
        /// 查询
        /// </summary>
        public DataTable Search(string zonecode, string schoolCode,string toSchoolCode, string archiveCode, string status, string minScoreLevel)
        {
            DataTable dt = new DataTable();

            Collection<SqlParameter> sps = new Collection<SqlParameter>();
            // schoolCode is sent as @HighSchoolMatriculateTypeCode and toSchoolCode as
            // @HighSchoolWillCode. All six values are strings, including status and minScoreLevel.
            sps.Add(new SqlParameter("@ZoneCode", zonecode));
            sps.Add(new SqlParameter("@HighSchoolMatriculateTypeCode", schoolCode));
            sps.Add(new SqlParameter("@HighSchoolWillCode", toSchoolCode));
            sps.Add(new SqlParameter("@ArchiveCode", archiveCode));
            sps.Add(new SqlParameter("@Status", status));   
            sps.Add(new SqlParameter("@MinScoreLevel", minScoreLevel));   
            dt = DataExchangeBridge.ExecuteDataTable("Luqu_Search", CommandType.StoredProcedure, sps);
            dt.TableName = "Search";


            return dt;
        }
        #endregion

        #region 导出录取结果
        public DataTable ExportAll(string zonecode, string schoolCode, string toSchoolCode, string archiveCode, string status, string minScoreLevel)
        {
            DataTable dt = new DataTable();

            Collection<SqlParameter> sps = new Collection<SqlParameter>();
            // Takes the same six parameters as Search but calls Luqu_ExportAll. It also names its
            // result Search, so the two tables cannot be told apart by name.
            sps.Add(new SqlParameter("@ZoneCode", zonecode));
            sps.Add(new SqlParameter("@HighSchoolMatriculateTypeCode", schoolCode));
            sps.Add(new SqlParameter("@HighSchoolWillCode", toSchoolCode));
            sps.Add(new SqlParameter("@ArchiveCode", archiveCode));
            sps.Add(new SqlParameter("@Status", status));
            sps.Add(new SqlParameter("@MinScoreLevel", minScoreLevel));   
            dt = DataExchangeBridge.ExecuteDataTable("Luqu_ExportAll", CommandType.StoredProcedure, sps);
            dt.TableName = "Search";


            return dt;
        }
        #endregion

        #region 验证是否有操作权限
        /// <summary>
        /// 验证是否有操作权限
        /// </summary>
        public int IsHaveOperator(string pickNo, int operatorType)
        {
            DataTable dt = new DataTable();

            Collection<SqlParameter> sps = new Collection<SqlParameter>();
            sps.Add(new SqlParameter("@PickNo", pickNo));
            sps.Add(new SqlParameter("@OperatorType", operatorType));
            dt = DataExchangeBridge.ExecuteDataTable("Luqu_IsHaveOperator", CommandType.StoredProcedure, sps);
            dt.TableName = "IsHaveOperator";

            // Only the row count is returned: 0 means the procedure returned no rows for this pick
            // number and operator type.
            return dt.Rows.Count;
        }
        #endregion

        #region 获取已通知的录取撤销学生
        public DataTable GetRevocationPickWill(string archiveCode,string studentName )
        {
            DataTable dt = new DataTable();

            Collection<SqlParameter> sps = new Collection<SqlParameter>();

            // Both filters are passed straight through, so how empty or null values filter is
            // decided by Luqu_GetRevocationPickWill.
            sps.Add(new SqlParameter("@ArchiveCode", archiveCode));
            sps.Add(new SqlParameter("@StudentName", studentName));
            dt = DataExchangeBridge.ExecuteDataTable("Luqu_GetRevocationPickWill", CommandType.StoredProcedure, sps);
            dt.TableName = "GetRevocationPickWill";

            return dt;
        }
        #endregion


        #region 统计录取情况
        /// <summary>
        /// 统计录取情况
        /// </summary>
        public DataTable Stastic()
        {
            DataTable dt = new DataTable();

            // No filter is sent; the summary returned is entirely whatever Luqu_Stastic produces.
            Collection<SqlParameter> sps = new Collection<SqlParameter>();
           
            dt = DataExchangeBridge.ExecuteDataTable("Luqu_Stastic", CommandType.StoredProcedure, sps);
            dt.TableName = "Stastic";


            return dt;
        }
        #endregion


        #region
        /// <summary>
        /// 导出无档学生录取结果
        /// </summary>
        public DataTable GetSchoolExport(string willCode, string pickNo, int isExport)
        {
            DataTable dt = new DataTable();

            Collection<SqlParameter> sps = new Collection<SqlParameter>();

            // willCode again uses @MatriculateTypeCode, and isExport is passed as an int.
            sps.Add(new SqlParameter("@MatriculateTypeCode", willCode));
            sps.Add(new SqlParameter("@PickNo", pickNo));
            sps.Add(new SqlParameter("@IsExport", isExport));

            dt = DataExchangeBridge.ExecuteDataTable("Luqu_GetSchoolExport", CommandType.StoredProcedure, sps);
            dt.TableName = "GetSchoolExport";

            return dt;
        }
        #endregion

        #region
        /// <summary>
        /// 学生应答入口
        /// </summary>
        public DataTable GetStudentFillWill(string studentId)
        {
            DataTable dt = new DataTable();

            Collection<SqlParameter> sps = new Collection<SqlParameter>();
            // A single student ID is the only input to Luqu_GetStudentFillWill.
            sps.Add(new SqlParameter("@StudentId", studentId));
         

            dt = DataExchangeBridge.ExecuteDataTable("Luqu_GetStudentFillWill", CommandType.StoredProcedure, sps);
            dt.TableName = "GetStudentFillWill";

            return dt;
        }
        #endregion
    }
}
