/*
 * Reads and writes the high school admission setup: which admission types
 * (HighSchoolMatriculateType) each school offers, which exam batches each type is linked to, and
 * students' will rows in HighSchoolStudentWill and VocationalWill. Each method builds SQL text,
 * escaping quoted string values through EscapeSql, and runs it through
 * DxbClient.DataExchangeBridge. Query methods return the filled DataTable after giving it a name.
 * The three writes that replace a set of rows delete first and insert afterwards inside a
 * TransactionScope, and they report the outcome as an int instead of throwing. The list queries
 * build their WHERE clause piece by piece, mostly treating an empty string as no filter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Transactions;
using HSExamModel.StudentAspirationModel;

namespace HSExamBusiness.StudentAspirationManagement
{
    /// <summary>
    /// 高中报名设置
    /// </summary>
    public class SchoolAspirationHelper
    {
        /// <summary>
        /// SQL文本转义
        /// </summary>
        private static string EscapeSql(object value)
        {
            // Doubles single quotes so the value stays inside its '...' literal; for example, a'b
            // becomes a''b. Null and DBNull values both give an empty string.
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// 查询某个高中的录取批次和方案
        /// </summary>
        /// <param name="orgId"></param>
        /// <returns></returns>
        public DataTable GetSchoolAspirationInfoByOrgId(int orgId)
        {
            // Returns one row per link between a type owned by orgId and a batch, so a type tied
            // to three batches appears three times. The comma join is an inner join, so types with
            // no batch link are left out.
            string strSql = string.Format(@"select OrgId,MatriculateTypeID,HighSchoolMatriculateTypeName, 
HighSchoolMatriculateType.HighSchoolMatriculateTypeCode,BatchCode 
from HighSchoolMatriculateType,HighSchoolMatriculateTypeBatch 
where OrgId = '{0}' 
and HighSchoolMatriculateType.HighSchoolMatriculateTypeCode  
= HighSchoolMatriculateTypeBatch.HighSchoolMatriculateTypeCode"
                , orgId);

            DataTable table = new DataTable();
            
            
            table = DxbClient.DataExchangeBridge.FillDataTable(strSql);
           
            table.TableName = "SchoolAspirationInfo";
            return table;
        }

        /// <summary>
        /// 获取考试批次
        /// </summary>
        public DataTable GetAllBatch()
        {
            string strSql = @"select BatchCode,BatchName from Batch";
            
            DataTable table = new DataTable();
           
            
            table = DxbClient.DataExchangeBridge.FillDataTable(strSql);
            
            table.TableName = "Batch";
            return table;
        }

        /// <summary>
        /// 获取高中信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetAllHightSchool()
        {
            // Only schools with SchoolingLengthCode 3 are listed. The display name is built as
            // "[InnerSchoolCode] SchoolName", so code 12 with name X gives "[12] X".
            string strSql = @"select School.OrgId,SchoolName = 
 ('[' + convert(varchar,InnerSchoolCode) + '] ' + SchoolName) 
 from School 
 inner join SchoolScholingLength 
 on School.OrgId = SchoolScholingLength.OrgId 
 where SchoolingLengthCode = 3";
            
            DataTable table = new DataTable();
            
            
            table = DxbClient.DataExchangeBridge.FillDataTable(strSql);
          
            table.TableName = "HightSchool";
            return table;
        }

        /// <summary>
        /// 获取所有的录取批次
        /// </summary>
        /// <returns></returns>
        public DataTable GetAllAspirationInfo()
        {
            // Each type's display name is prefixed with its code in brackets, and rows are ordered
            // by that code.
            string strSql = @" select HighSchoolMatriculateTypeCode, 
 ('[' + convert(varchar,HighSchoolMatriculateTypeCode) + '] '         + HighSchoolMatriculateTypeName) as HighSchoolMatriculateTypeName 
 from dbo.HighSchoolMatriculateType 
 order by  HighSchoolMatriculateTypeCode ";
            
            DataTable table = new DataTable();
            
            
            table = DxbClient.DataExchangeBridge.FillDataTable(strSql);
           
            table.TableName = "Aspiration";
            return table;
        }

        /// <summary>
        /// 报名查询
        /// </summary>
        /// <returns></returns>
        public DataTable AspirationQuery(string orgId, string batch, string willcode, string order)
        {
            // The left joins keep every HighSchoolStudent even when the student, class,
            // organization or score summary row is missing. "where 1=1" lets every later filter
            // start with "and".
            string strSql = @"select  H.SignUpCode,H.ArchiveCode,B.StudentName,C.OrgName,D.ClassName from dbo.HighSchoolStudent H left join dbo.Student B on B.StudentId=H.StudentId left join dbo.Class D on D.ClassId=B.ClassId  left join dbo.CityOrg C on C.OrgId=H.OrgId  left join dbo.StudentExamResultSummary S on S.StudentId=H.StudentId where 1=1 ";
            string strSql1 = "";
            DataTable table;
            // orgId is treated as a parent organization: only students whose own OrgId is a child
            // of it in CityOrg are kept.
            if (orgId != "")
            {
                strSql = strSql + "and H.orgId in(select orgId from dbo.CityOrg where ParentOrgId='" + EscapeSql(orgId) + "')";
            }
            // The batch, type code and order filters are collected separately and all go into one
            // subquery. A student therefore matches only when a single HighSchoolStudentWill row
            // meets every given filter at once, not when different rows meet different filters.
            if (batch != "")
            {
                strSql1 = strSql1 + "and  BatchCode='" + EscapeSql(batch) + "'";
            } 
            if (willcode != "")
            {
                strSql1 = strSql1 + "and  HighSchoolMatriculateTypeCode='" + EscapeSql(willcode) + "'";
            }
            if (order != "")
            {
                strSql1 = strSql1 + "and  WillOrder='" + EscapeSql(order) + "'";
            }
            // When all three will filters are empty, the subquery is left out, and students are
            // kept whether or not they have any will row.
            if (strSql1 != "")
            {
                strSql = strSql + "and H.StudentId in(select StudentId from dbo.HighSchoolStudentWill where 1=1" + strSql1 + ")";
            }
            // Results are sorted by highest SubjectOrderScore first. Students without a summary
            // row have a null score, and SQL Server sorts nulls last in descending order.
            strSql=strSql+" order by  S.SubjectOrderScore desc";
            
            table = new DataTable();
            
            
            table = DxbClient.DataExchangeBridge.FillDataTable(strSql);
           
            table.TableName = "AspirationQuery";
            return table;
        }

        /// <summary>
        /// 更新高中报名录取批次和方案
        /// </summary>
        public int UpdateStudentAspiration(List<HSExamModel.StudentAspirationModel.HighSchoolMatriculateType> list)
        {
            // Returns 0 when every list item was saved. It returns 1 when a code clash is found or
            // any exception occurs, and in both of those cases the scope ends without Complete.
            try
            {
                using (TransactionScope ts = new TransactionScope())
                {
                    foreach (HSExamModel.StudentAspirationModel.HighSchoolMatriculateType model in list)
                    {
                  
                    int num = 0;

                    // num is the count of rows carrying this type code, plus the count of rows
                    // carrying it for this same OrgId and MatriculateTypeId. Example: code A
                    // exists once, for org 5 and type 2. Saving A for org 5, type 2 gives 1 + 1 =
                    // 2, so the old row is replaced. Saving A for org 6 gives 1 + 0 = 1, meaning
                    // the code belongs to another school or type, and the method stops. An unused
                    // code gives 0 and goes straight on.
                    string strSql0 = string.Format(
                           @"select count(*) + 
 (select count(*) from HighSchoolMatriculateType 
 where HighSchoolMatriculateTypeCode = '{0}' and OrgId = '{1}' and MatriculateTypeId = '{2}') 
 from  HighSchoolMatriculateType where HighSchoolMatriculateTypeCode = '{3}'",
                            EscapeSql(model.HighSchoolMatriculateTypeCode),
                            EscapeSql(model.OrgId),EscapeSql(model.MatriculateType.MatriculateTypeID),
                            EscapeSql(model.HighSchoolMatriculateTypeCode));
                   num = (int)DxbClient.DataExchangeBridge.ExecuteScalar(strSql0);
                    // Returning here leaves the scope without calling Complete, so the scope
                    // commits none of this call's writes.
                    if (num == 1)
                    {
                        return 1;
                    }
                    if (num == 2)
                    {
                       
                        // Removes the existing type row and its batch links so the insert below
                        // can recreate them.
                        DeleteHighSchoolMatriculateTypeSql(model.HighSchoolMatriculateTypeCode);
                    }
                    // Also looks up the code this school already holds for the same
                    // MatriculateTypeId and deletes it. The new code then takes the place of the
                    // school's earlier code for that MatriculateTypeId.
                    string sql1 = string.Format(
                        @"select HighSchoolMatriculateTypeCode from HighSchoolMatriculateType 
 where OrgId = '{0}' and MatriculateTypeId = '{1}'",
                        EscapeSql(model.OrgId), EscapeSql(model.MatriculateType.MatriculateTypeID));
                    string code = (string)DxbClient.DataExchangeBridge.ExecuteScalar(sql1);
                    if (code != "")
                    {
                        
                        DeleteHighSchoolMatriculateTypeSql(code);
                    }

                    // Inserts the type row, then one HighSchoolMatriculateTypeBatch row per entry
                    // in model.MatriculateType.Batchs. An empty Batchs list saves the type with no
                    // batch link.
                    string strSql1 = string.Format(
                        @"insert into HighSchoolMatriculateType(HighSchoolMatriculateTypeCode, 
 OrgId,HighSchoolMatriculateTypeName,MatriculateTypeID) 
 values('{0}','{1}','{2}','{3}')",
                        EscapeSql(model.HighSchoolMatriculateTypeCode), 
                        EscapeSql(model.OrgId), 
                        EscapeSql(model.HighSchoolMatriculateTypeName),EscapeSql(model.MatriculateType.MatriculateTypeID));

                    DxbClient.DataExchangeBridge.ExecuteSql(strSql1);

                    //插入考试录取分方案和批次
                    for (int i = 0; i < model.MatriculateType.Batchs.Count;i++)
                    {
                        string strSql2 = string.Format(
                            @"insert into HighSchoolMatriculateTypeBatch(BatchCode, 
 HighSchoolMatriculateTypeCode) values('{0}','{1}')",
                        EscapeSql(model.MatriculateType.Batchs[i].BatchCode), 
                        EscapeSql(model.HighSchoolMatriculateTypeCode));
                        DxbClient.DataExchangeBridge.ExecuteSql(strSql2);
                    }

                    };
                    // Reached only after every item went through. Complete lets the scope commit
                    // when it is disposed.
                    ts.Complete();
                }

                return 0;
            }
            catch (Exception ex)
            {
                // Any exception, including a failed cast of a scalar result, ends as 1, and the
                // scope is disposed without Complete.
                return 1;
            }
        }
        /// <summary>
        /// 删除SQL
        /// </summary>
        /// <param name="id"></param>
        private void DeleteHighSchoolMatriculateTypeSql(string id)
        {
            // Both deletes run in one SQL batch, keyed by the same code: the type row first, then
            // all of its batch links.
            string strSql = string.Format(
                   @"delete from HighSchoolMatriculateType 
 where HighSchoolMatriculateTypeCode = '{0}' 
 delete from HighSchoolMatriculateTypeBatch 
 where HighSchoolMatriculateTypeCode = '{1}'",
                   EscapeSql(id), EscapeSql(id));
            
            DxbClient.DataExchangeBridge.ExecuteSql(strSql);
        }

        /// <summary>
        /// 删除高中录取批次和方案
        /// </summary>
        public int DeleteHighSchoolMatriculateTypeById(string orgId, string code)
        {
            int num = 0;
            // Deletes only the type row matching both the school and the code. Batch links are
            // deleted only if this delete hit at least one row.
            string strSql0 = string.Format(
                   @"delete from HighSchoolMatriculateType 
 where OrgId = '{0}' 
 and HighSchoolMatriculateTypeCode = '{1}'",
                   EscapeSql(orgId), EscapeSql(code));
           
            
            num = DxbClient.DataExchangeBridge.ExecuteSql(strSql0);
            
           
            if (num > 0)
            {
                string strSql1 = string.Format(
                    @"delete from HighSchoolMatriculateTypeBatch 
 where HighSchoolMatriculateTypeCode = '{0}'",
                    EscapeSql(code));
                num = DxbClient.DataExchangeBridge.ExecuteSql(strSql1);
            }
            // If the first delete hit nothing, its result is returned as is. Otherwise the result
            // of the batch-link delete is returned.
            return num;
        }

        /// <summary>
        /// 查询所有的高中录取批次
        /// </summary>
        /// <returns></returns>
        public DataTable GetAllHighSchoolMatriculate()
        {
            // For each school with SchoolingLengthCode 3, gathers its type codes into one text
            // column. The REPLACE calls expect elements such as <N
            // HighSchoolMatriculateTypeCode="..."/>: each opening becomes two spaces, each closing
            // is dropped, and STUFF removes the first character. Example: entries "101 (x) " and
            // "102 (x) " end as " 101 (x)   102 (x) ". A school with no type gets NULL from the
            // apply, which isnull replaces with a fixed label.
            string strSql = @"select A.OrgId,SchoolName,isnull(HighSchoolMatriculateTypeCodes,'未设置') HighSchoolMatriculateTypeCodes 
 from School A 
 OUTER APPLY (SELECT HighSchoolMatriculateTypeCodes = STUFF(REPLACE(REPLACE( 
 (
 SELECT HighSchoolMatriculateTypeCode = 
 (HighSchoolMatriculateTypeCode + ' (' + left(MatriculateTypeName,charindex('',MatriculateTypeName) + 1) + ') ')
 FROM HighSchoolMatriculateType N,MatriculateType 
 where N.MatriculateTypeID = MatriculateType.MatriculateTypeID 
 and OrgId = A.OrgId 
 order by N.MatriculateTypeID asc 
 FOR XML AUTO 
 ), '<N HighSchoolMatriculateTypeCode=""','  '), '""/>',''), 1, 1,'') 
 )N 
 inner join SchoolScholingLength 
 on A.OrgId = SchoolScholingLength.OrgId 
 where SchoolingLengthCode = 3 ";

            DataTable table = new DataTable();
           
            
            table = DxbClient.DataExchangeBridge.FillDataTable(strSql);
            
            table.TableName = "HighSchoolMatriculate";
            return table;
        }

        /// <summary>
        /// 根据考试批次查询高中设置录取批次
        /// </summary>
        /// <param name="id">考试批次</param>
        /// <returns></returns>
        public DataTable GetHighSchoolMatriculateByBatch(string id)
        {
            // Returns the types linked to the given batch code, one row per type-batch link,
            // ordered by OrgId.
            string strSql = string.Format(
                   @"select OrgId,A.HighSchoolMatriculateTypeCode,HighSchoolMatriculateTypeName 
 from HighSchoolMatriculateType A,HighSchoolMatriculateTypeBatch B 
 where A.HighSchoolMatriculateTypeCode = 
 B.HighSchoolMatriculateTypeCode and B.BatchCode = '{0}' 
 order by OrgId asc",
                   EscapeSql(id));
            return GetHighSchoolMatriculateBySql(strSql);
        }

        /// <summary>
        /// 根据Sql获取高中设置录取批次
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        private DataTable GetHighSchoolMatriculateBySql(string sql)
        {
            // Runs the given text as is, so any values in it must already be escaped by the
            // caller.
            DataTable table = new DataTable();
           
            
            table = DxbClient.DataExchangeBridge.FillDataTable(sql);
            
            table.TableName = "HighSchoolMatriculateType";
            return table;
        }

        /// <summary>
        /// 批量添加学生批次录取方案填报优先级
        /// </summary>
        /// <param name="table">HighSchoolStudentWill</param>
        /// <returns></returns>
        public int AddHighSchoolStudentWill(DataTable table,string studentId)
        {
            int num = 0;
            try
            {
                using (TransactionScope ts = new TransactionScope())
                {
                    // Every existing will of the student is deleted first, so the table is the
                    // complete new set rather than an addition. The delete is keyed by studentId,
                    // while each insert takes StudentId from its own row.
                    string strSql0 = string.Format(@"delete from HighSchoolStudentWill where StudentId = '{0}'", EscapeSql(studentId));
                    DxbClient.DataExchangeBridge.ExecuteSql(strSql0);
                    // An empty table is a valid request to clear the student's wills: the delete
                    // is committed and 1 is returned.
                    if (table.Rows.Count == 0)
                    {
                        ts.Complete();
                        return 1;
                    }
                    string strSql = string.Empty;
                    foreach (DataRow dr in table.Rows)
                    {
                        // Each DataRow must supply StudentId, BatchCode,
                        // HighSchoolMatriculateTypeCode, WillOrder, FillTime and FillUserID. All
                        // of them are written as quoted text, so FillTime goes in as the
                        // culture-dependent string Convert.ToString produces.
                        strSql = string.Format(
                            @"insert into HighSchoolStudentWill(StudentId,BatchCode, 
 HighSchoolMatriculateTypeCode,WillOrder,FillTime,FillUserID) 
 values('{0}','{1}','{2}','{3}','{4}','{5}')",
                        EscapeSql(dr["StudentId"]), EscapeSql(dr["BatchCode"]),
                        EscapeSql(dr["HighSchoolMatriculateTypeCode"]),
                        EscapeSql(dr["WillOrder"]), EscapeSql(dr["FillTime"]), EscapeSql(dr["FillUserID"]));
                        num =DxbClient.DataExchangeBridge.ExecuteSql(strSql);

                        // A row that inserts nothing returns 0 before Complete, so the scope
                        // commits neither the delete nor the earlier inserts.
                        if (num < 1)
                        {
                            return 0;
                        }
                    }
                    ts.Complete();
                }
            }
            catch (Exception ex)
            {
                return 0;
            }
            // On success this is the last insert's result, not a count of all rows: three rows
            // that each insert 1 give 1. Any exception gives 0.
            return num;
        }
        /// <summary>
        /// 根据学生ID获取学生录取批次方案填报优先级
        /// </summary>
        /// <param name="studentId"></param>
        /// <returns></returns>
        public DataTable GetHighSchoolStudentWillByStudentId(string studentId)
        {
            string strSql = string.Format(
                  @"select StudentId,BatchCode,HighSchoolMatriculateTypeCode,WillOrder 
 from HighSchoolStudentWill where StudentId = '{0}'",
                  EscapeSql(studentId));
            DataTable table = new DataTable();
            
            table = DxbClient.DataExchangeBridge.FillDataTable(strSql);
            
            table.TableName = "HighSchoolStudentWill";
            return table;
        }

        /// <summary>
        /// 查询学生
        /// </summary>
        /// <returns></returns>
        public DataTable GetStudentHighSchoolStudentWillList(int ordId, string classId,
            string signUpCode, string StudentName, string willState, int type)
        {
            // WillInfo holds one fixed label when the student has at least one
            // HighSchoolStudentWill row, and another when isnull finds none. The comma joins act
            // as inner joins, so students without a Student or Class row are left out.
            string strSql = @"select A.StudentId,StudentName,SignUpCode,ArchiveCode,GraduateSchoolName,
 ClassName,isnull((select top 1 HighSchoolMatriculateTypeCode = '已填报' 
 from HighSchoolStudentWill D 
 where D.StudentId = A.StudentId),'未填报') WillInfo 
 from HighSchoolStudent A,Student B,Class C 
 where A.StudentId = B.StudentId 
 and B.ClassId = C.ClassId ";
            DataTable table;
            // Type 1 limits students to organizations of OrgType 3 whose ParentOrgId is ordId. For
            // any other type, a positive ordId limits students to that single organization, and 0
            // or less leaves organizations unfiltered.
            if (type == 1)
            {
                // 为学籍所
                if (ordId > 0 && type == 3)
                {
                    strSql += string.Format("and A.OrgId = {0} ", ordId);

                }
                else
                {
                    // 全部
                    strSql += string.Format("and A.OrgId in (select OrgId from CityOrg where ParentOrgId = {0} and OrgType=3) ", ordId);
                }
            }
            else if (ordId > 0)
            {//学校管理员

                strSql += string.Format("and A.OrgId = {0} ", ordId);
            }

            //添加班级条件
            if (classId != "")
            {
                strSql += string.Format(" and C.ClassId = '{0}' ", EscapeSql(classId));
            }

            // The signUpCode argument is matched against ArchiveCode, not SignUpCode.
            if (signUpCode != "")
            {
                strSql += string.Format(" and ArchiveCode = '{0}' ", EscapeSql(signUpCode));
            }

            if (StudentName != "")
            {
                // The name match is a substring search; for example, "an" matches any name that
                // contains it.
                strSql += string.Format(" and StudentName like '%{0}%' ", EscapeSql(StudentName));
            }

            // willState "1" keeps students with no will row and "2" keeps only those with at least
            // one. Any other value applies no will filter.
            if (willState == "1")
            {
                strSql += "and A.StudentId not in (select StudentId from HighSchoolStudentWill)";
            }
            else if (willState == "2")
            {
                strSql += "and A.StudentId in (select StudentId from HighSchoolStudentWill)";
            }

            strSql += " order by SignUpCode asc ";
           
            table = new DataTable();
            
            
            table = DxbClient.DataExchangeBridge.FillDataTable(strSql);
            
            table.TableName = "StudentHighSchoolStudentWillList";
            return table;
        }

        /// <summary>
        /// 查询学生
        /// </summary>
        /// <returns></returns>
        public DataTable GetStudentHighSchoolVocationalWillList(int ordId, string classId,
            string signUpCode, string StudentName, string willState, int type)
        {
            // Uses the same filters as the will list, but the filled state comes from
            // VocationalWill matched by ArchiveCode through a left join. Here signUpCode is
            // matched against SignUpCode itself.
            string strSql = @"select A.StudentId,SignUpCode,B.StudentName,A.ArchiveCode,A.GraduateSchoolName,
 ClassName,case when V.ArchiveCode is null then '未填报' else '已填报' end WillInfo 
 from HighSchoolStudent A left join VocationalWill V on A.ArchiveCode=V.ArchiveCode left join Student B on A.StudentId = B.StudentId 
 left join Class C on B.ClassId = C.ClassId where 1=1 ";

           
            DataTable table;

            if (type == 1)
            {
                // 为学籍所
                if (ordId > 0 && type == 3)
                {
                    strSql += string.Format("and A.OrgId = {0} ", ordId);

                }
                else
                {
                    // 全部
                    strSql += string.Format("and A.OrgId in (select OrgId from CityOrg where ParentOrgId = {0} and OrgType=3) ", ordId);
                }
            }
            else if (ordId > 0)
            {//学校管理员

                strSql += string.Format("and A.OrgId = {0} ", ordId);
            }

            //添加班级条件
            if (classId != "")
            {
                strSql += string.Format(" and C.ClassId = '{0}' ", EscapeSql(classId));
            }

            if (signUpCode != "")
            {
                strSql += string.Format(" and SignUpCode = '{0}' ", EscapeSql(signUpCode));
            }

            if (StudentName != "")
            {
                strSql += string.Format(" and B.StudentName like '%{0}%' ", EscapeSql(StudentName));
            }

            // "1" keeps students with no VocationalWill match and "2" keeps those with one.
            if (willState == "1")
            {
                strSql += "and V.ArchiveCode is null";
            }
            else if (willState == "2")
            {
                strSql += "and V.ArchiveCode is not null";
            }


            strSql += " order by SignUpCode asc ";
            
            table = new DataTable();
           
            
            table = DxbClient.DataExchangeBridge.FillDataTable(strSql);
           
            table.TableName = "StudentHighSchoolStudentWillList";
            return table;
        }

        public DataTable GetVocationalWill(string archiveCode)
        {
            // Returns all VocationalWill rows for one archive code. The table gets the same name
            // as the status list's result.
            string strSql = string.Format(@"select * from VocationalWill where ArchiveCode='{0}'", EscapeSql(archiveCode));
            
            DataTable table = new DataTable();
            
            
            table = DxbClient.DataExchangeBridge.FillDataTable(strSql);
            
            table.TableName = "StudentAspirationStatusList";
            return table;
        }

        /// <summary>
        ///批量添加学生职专填报录取批次优先级
        /// </summary>
        /// <param name="table">VocationalWill</param>
        /// <returns></returns>
        public int SaveVocationalWill(DataTable table, string archiveCode)
        {
            int num = 0;
            try
            {
                using (TransactionScope ts = new TransactionScope())
                {
                    // Follows the same replace-all pattern as AddHighSchoolStudentWill, keyed by
                    // archiveCode. An empty table commits the delete and returns 1, a failed
                    // insert stops with 0, and success returns the last insert's result.
                    string strSql0 = string.Format(@"delete from VocationalWill where ArchiveCode = '{0}'", EscapeSql(archiveCode));
                    DxbClient.DataExchangeBridge.ExecuteSql(strSql0);
                    if (table.Rows.Count == 0)
                    {
                        ts.Complete();
                        return 1;
                    }
                    string strSql = string.Empty;
                    foreach (DataRow dr in table.Rows)
                    {
                        strSql = string.Format(
                            @"insert into VocationalWill(ArchiveCode,StudentName,
 GraduateSchoolName,SchoolName,Sort) 
 values('{0}','{1}','{2}','{3}','{4}')",
                        EscapeSql(dr["ArchiveCode"]), EscapeSql(dr["StudentName"]),
                        EscapeSql(dr["GraduateSchoolName"]),
                        EscapeSql(dr["SchoolName"]), EscapeSql(dr["Sort"]));
                        num = DxbClient.DataExchangeBridge.ExecuteSql(strSql);

                        if (num < 1)
                        {
                            return 0;
                        }
                    }
                    ts.Complete();
                }
            }
            catch (Exception ex)
            {
                return 0;
            }
            return num;
        }


        /// <summary>
        /// 录取状态查询
        /// </summary>
        /// <returns></returns>
        public DataTable StudentAspirationStatusList(int ordId, string classId,
            string signUpCode, string StudentName, int type, string status)
        {
            // S pairs each student with each distinct WillPick status of their wills. The extra
            // join to D repeats rows per will, which the group by folds back into one row per
            // student with the highest status. Because S is joined with a comma, students with no
            // WillPick row are absent.
            string strSql = @"select S.StudentId,StudentName,SignUpCode,ArchiveCode,GraduateSchoolName, 
ClassName, max(S.Status) as [Status] from
(
 select distinct H.StudentId,status from HighSchoolStudentWill H
 inner join WillPick W on W.StudentWillID=H.StudentWillID
)S,
 HighSchoolStudent A,Student B,Class C,HighSchoolStudentWill D 
 where A.StudentId = B.StudentId 
 and B.ClassId = C.ClassId and A.StudentId = D.StudentId 
 and S.StudentId = A.StudentId ";
          
            DataTable table;
            if (type == 1)
            {
                // 为学籍所
                if (ordId > 0 && type == 3)
                {
                    strSql += string.Format("and A.OrgId = {0} ", ordId);

                }
                else
                {
                    // 全部
                    strSql += string.Format("and A.OrgId in (select OrgId from CityOrg where ParentOrgId = {0} and OrgType=3) ", ordId);
                }
            }
            else if (ordId > 0)
            {//学校管理员

                strSql += string.Format("and A.OrgId = {0} ", ordId);
            }

            //添加班级条件
            if (classId != "")
            {
                strSql += string.Format(" and C.ClassId = '{0}' ", EscapeSql(classId));
            }

            if (signUpCode != "")
            {
                strSql += string.Format(" and ArchiveCode = '{0}' ", EscapeSql(signUpCode));
            }

            if (StudentName != "")
            {
                strSql += string.Format(" and StudentName like '%{0}%' ", EscapeSql(StudentName));
            }

            // "10" means all statuses. Any other value filters S before grouping, so the returned
            // Status equals that value. A student with statuses 2 and 5 shows 5 unfiltered, and 2
            // when status is "2".
            if (status != "10")
            {
                strSql += string.Format(" and S.Status = '{0}' ", EscapeSql(status));
            }
            strSql += " group by S.StudentId,StudentName,SignUpCode,ArchiveCode,GraduateSchoolName, ClassName ";
            
            table = new DataTable();
            
            
            table = DxbClient.DataExchangeBridge.FillDataTable(strSql);
            
            table.TableName = "StudentAspirationStatusList";
            return table;
        }

        /// <summary>
        /// 学生已填报志愿查询
        /// </summary>
        /// <param name="stuId"></param>
        /// <returns></returns>
        public DataTable StudentAllAspirationStatus(string stuId)
        {
            // Status comes from the will's WillPick row, or 7 when there is none. The subquery
            // must find at most one WillPick row per StudentWillID, or SQL Server raises an error.
            // The inner joins drop wills whose batch, type or MatriculateType row is missing.
            string strSql = string.Format(
                @"select StudentWillID,A.HighSchoolMatriculateTypeCode,HighSchoolMatriculateTypeName,MatriculateTypeName,B.BatchName,WillOrder,FillTime,FillUserID, 
 isnull((select [Status] from WillPick E 
 where E.StudentWillID = A.StudentWillID),7) [Status] 
 from HighSchoolStudentWill A,Batch B,HighSchoolMatriculateType C,MatriculateType D  
 where A.BatchCode = B.BatchCode   
 and A.HighSchoolMatriculateTypeCode = C.HighSchoolMatriculateTypeCode  
 and C.MatriculateTypeID = D.MatriculateTypeID  
 and A.StudentId = '{0}'",
                   EscapeSql(stuId));
           
            DataTable table = new DataTable();
           
            
            table = DxbClient.DataExchangeBridge.FillDataTable(strSql);
          
            table.TableName = "StudentAllAspirationStatus";
            return table;
        }

        /// <summary>
        /// 录取情况统计查询
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public DataTable GetMatriculateTypeByCode(string code)
        {
            // Maps a school type code to its MatriculateType id and name. An unknown code gives an
            // empty table.
            string strSql = string.Format(
                @"select B.MatriculateTypeID,MatriculateTypeName 
 from HighSchoolMatriculateType A,MatriculateType B 
 where A.HighSchoolMatriculateTypeCode = '{0}' 
 and A.MatriculateTypeID = B.MatriculateTypeID", 
                EscapeSql(code));
            
            DataTable table = new DataTable();
           
            
            table = DxbClient.DataExchangeBridge.FillDataTable(strSql);
           
            table.TableName = "MatriculateType";
            return table;
        }

        /// <summary>
        /// 按区县统计具体高中的填报情况
        /// </summary>
        /// <param name="orgId">区县</param>
        /// <param name="code">录取批次</param>
        /// <returns></returns>
        public DataTable StaticAspriationFillByOrg(int orgId, string code)
        {
            // Counts will rows per district, type code and type name. The district O is the parent
            // organization of the student's school organization C.
            string strSql = @"select O.OrgName ,HW.HighSchoolMatriculateTypeCode ,HM.HighSchoolMatriculateTypeName,Count(*) as Total from  dbo.HighSchoolStudentWill HW 
 left join  dbo.HighSchoolStudent H on HW.StudentId=H.StudentId
 left join dbo.CityOrg C 
 on C.OrgId=H.OrgId left join dbo.CityOrg O 
 on O.OrgId=C.ParentOrgId
 left join dbo.HighSchoolMatriculateType HM on HM.HighSchoolMatriculateTypeCode=HW.HighSchoolMatriculateTypeCode ";

          
            if (orgId != 0)
            {
                strSql += "Where O.OrgId=" + orgId;

            }
            // When orgId is 0, the code filter opens the WHERE clause itself; otherwise it joins
            // the existing one with And. So orgId 5 and code X give "Where O.OrgId=5 And
            // HW.HighSchoolMatriculateTypeCode='X'", while orgId 0 gives "Where
            // HW.HighSchoolMatriculateTypeCode='X'".
            if (code != "")
            {
                if (orgId != 0)
                    strSql = strSql + " And HW.HighSchoolMatriculateTypeCode='" + EscapeSql(code) + "'";
                else
                    strSql = strSql + " Where HW.HighSchoolMatriculateTypeCode='" + EscapeSql(code) + "'";

            }
            strSql += "group by O.OrgName,HW.HighSchoolMatriculateTypeCode,HM.HighSchoolMatriculateTypeName order by  HW.HighSchoolMatriculateTypeCode ";
            
            DataTable table = new DataTable();
            
            
            table = DxbClient.DataExchangeBridge.FillDataTable(strSql);
            
            table.TableName = "StaticAspriation";
            return table;
        }
    }
}
