/*
 * Reads and changes high-school admission picks (WillPick rows) for students' aspiration choices.
 * Most methods build a T-SQL string from fixed joins over Student, HighSchoolStudent,
 * HighSchoolStudentWill, StudentExamResultSummary and WillPick, then append optional filters and
 * hand the text to DataExchangeBridge. Free-text inputs go through EscapeSql inside quoted
 * literals; values spliced in unquoted are first checked with IsNumberList. Writes return false on
 * a caught exception instead of throwing, except AddAuditRecord. Status changes also log through
 * the shared OperationHistoryHelper, so the pick update runs before its history entry.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using DxbClient;
using HSExamModel.StudentAspirationModel;
using System.Data;
using System.Data.SqlClient;
using System.Transactions;

namespace HSExamBusiness.StudentAspirationManagement
{
    /// <summary>
    /// Stateless apart from the history helper, so one instance can serve any number of queries;
    /// every read returns a new DataTable with a fixed TableName that callers can use to tell
    /// results apart.
    /// </summary>
    public class StudentWillPickHelper
    {
        /// <summary>
        /// Created once in the constructor and shared by UpdateWillPickStatus and UpdateWillPick,
        /// which log each status change through it.
        /// </summary>
        private OperationHistoryHelper operationHistoryHelper;

        /// <summary>
        /// Only builds the history helper; no database work happens until a method is called.
        /// </summary>
        public StudentWillPickHelper()
        {
            operationHistoryHelper = new OperationHistoryHelper();
        }

        /// <summary>
        /// 根据条件查询学生录取信息
        /// </summary>
        public DataTable GetStudentWillPick(string eduId, string wiiCode, string batch, string order, string resultType,int status)
        { 
            // Base query that left-joins from Student, so a student with no summary, type or will
            // row still appears with nulls; isnull turns a missing pick status into 0.
            string sql = "select isnull(G.Status,0) as Status, F.StudentWillID,A.StudentId,F.HighSchoolMatriculateTypeCode,"
            + "StudentName,B.CodeName as Sex, D.CodeName as StudentType,ArchiveCode,  "
            + "ChineseResult,Chinese,ArithResult,Arith,EnglishResult,English,PhysicsResult,Physics, "
            + "ChemistryResult,Chemistry,SynthetizeResult,Synthetize,SumScoreResult,SumScore,PhysicalEducation, "
            + "AddingScore,CombinedScoreResult, "
            + "CombinedScore,PhysicsExperimentResult,ChemistryExperimentResult, "
            + "InformationTechnique,SynthetizeEducation "
            + "from Student A left join C_SexType B on A.SexTypeCode = B.SexTypeCode "
            + "left join HighSchoolStudent C on A.StudentId = C.StudentId  " 
            + "left join C_StudentType D on C.StudentTypeCode = D.StudentTypeCode "
            + "left join StudentExamResultSummary E on A.StudentId = E.StudentId  "
            + "left join HighSchoolStudentWill F on A.StudentId = F.StudentId";

            // Status 0 lists wills not yet picked. The G subquery joins picks back to students by
            // StudentId, so G.Status comes from any pick of that student, and the NOT IN drops
            // wills that already have a pick with a nonzero status.
            if (status == 0)
            {
                sql += "  left join(select Status,StudentId from WillPick K left join HighSchoolStudentWill L on K.StudentWillID=L.StudentWillID) G on A.StudentId=G.StudentId where ";
                sql += "   F.StudentWillID not in (select StudentWillID from WillPick where Status<>0)";
            }
            else
            {
                // Any other status value selects only wills whose own pick row has Status 1; the
                // value passed in is not used beyond choosing this branch.
                sql += " left join WillPick G on F.StudentWillID=G.StudentWillID where G.Status=1";
            }
            // "0" means all offices; otherwise SignUpCode must start with the given text, e.g.
            // "12" matches "1201..." and "1299...".
            if (eduId != "0")
            {
                sql += string.Format(" and C.SignUpCode like '{0}%' ", EscapeSql(eduId));
            }
            // An empty code means every admission type; the other filters use "0" as their "all"
            // marker instead.
            if (wiiCode != "")
            { 
                sql += string.Format(" and F.HighSchoolMatriculateTypeCode = '{0}' ", EscapeSql(wiiCode));
            }
            if (batch != "0")
            {
                sql += string.Format(" and F.BatchCode = '{0}' ", EscapeSql(batch));
            }
            if (order != "0")
            {
                sql += string.Format(" and F.WillOrder = '{0}' ", EscapeSql(order));
            }
            if (resultType != "")
            {
                // Compares grades as strings, so the match is the lexical range from 'A+' up to
                // the given grade under the column's collation.
                sql += string.Format(" and E.CombinedScoreResult between 'A+' and '{0}' ", EscapeSql(resultType));
            }
            // Highest SubjectOrderScore first.
            sql += "order by SubjectOrderScore desc";
            DataTable table = new DataTable();
            table = DataExchangeBridge.FillDataTable(sql);
            table.TableName = "StudentWillPick";
            return table;
        }
        /// <summary>
        /// 根据学生id查询学生的成绩
        /// </summary>
        public DataTable GetStudentResultByStudentId(string studentId)
        {
            // One row of subject results per matching StudentId; the table is empty when the
            // student has no summary row.
            string sql = string.Format("select ChineseResult,Chinese,ArithResult,Arith,EnglishResult,English,  "
                                       + "PhysicsResult,Physics,ChemistryResult,Chemistry,SynthetizeResult,Synthetize,SumScoreResult,SumScore,  "
                                       + "PhysicalEducation,AddingScore,CombinedScoreResult,CombinedScore,PhysicsExperimentResult,  "
                                       + "ChemistryExperimentResult,InformationTechnique,SynthetizeEducation from StudentExamResultSummary   " 
                                       + "where StudentId = '{0}'", EscapeSql(studentId));
            DataTable table = new DataTable();
            table = DataExchangeBridge.FillDataTable(sql);
            table.TableName = "StudentExamResultSummary";
            return table;
        }
        
        /// <summary>
        /// 插入录取信息
        /// </summary>
        public bool InsertWillPick(DataTable table,DataTable operationHistory)
        {
            // copy1 has no column mappings, so SqlBulkCopy maps the DataTable's columns to
            // WillPick by position, and the table's column order must match the WillPick columns.
            SqlBulkCopy copy1 = DataExchangeBridge.CreateSqlBulkCopy(SqlBulkCopyOptions.CheckConstraints);
            copy1.DestinationTableName = "WillPick";
            // BatchSize equals the row count, so the rows go in one batch; a count of 0 also means
            // one batch in SqlBulkCopy.
            copy1.BatchSize = table.Rows.Count;
            // History rows are mapped by name for these five columns only, so operationHistory may
            // carry extra columns that are not written.
            SqlBulkCopy copy2 = DataExchangeBridge.CreateSqlBulkCopy(SqlBulkCopyOptions.CheckConstraints);
            copy2.DestinationTableName = "OperationHistory";
            copy2.ColumnMappings.Add("StudentId", "StudentId");
            copy2.ColumnMappings.Add("AccountId", "AccountId");
            copy2.ColumnMappings.Add("OperateLog","OperateLog");
            copy2.ColumnMappings.Add("OperateDataTime","OperateDataTime");
            copy2.ColumnMappings.Add("OperateKind","OperateKind");
            copy2.BatchSize = operationHistory.Rows.Count;
            // With no pick rows nothing is written, the history rows included, and the method
            // still reports true.
            if(table.Rows.Count != 0)
            {
                try
                {
                    // Both bulk copies run inside one TransactionScope, and Complete is reached
                    // only after both WriteToServer calls return; any exception skips it and
                    // yields false.
                    using (TransactionScope ts = new TransactionScope())
                    {
                        copy1.WriteToServer(table); 
                        copy2.WriteToServer(operationHistory);
                        ts.Complete();
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// 撤销录取信息
        /// </summary>
        public bool RevocationWillPick(string studentWillID)
        { 
            // studentWillID is inserted unquoted into an IN list, so only digits, commas and
            // spaces are accepted; e.g. "12, 15" deletes two picks, while "12;x" returns false
            // before any SQL runs.
            if (!IsNumberList(studentWillID))
            {
                return false;
            }
            // Removes the pick rows completely instead of changing their status, so those wills
            // show up again as unpicked in GetStudentWillPick with status 0.
            string sql = string.Format("delete WillPick where studentWillID in ({0})", studentWillID);
            try
            {
                // Any database error is swallowed and reported as false.
                DataExchangeBridge.ExecuteSql(sql);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取录取信息数量
        /// </summary>
        public DataTable SearchtudentWillNumber(string highSchoolMatriculateTypeCode)
        {
            // Counts only picks with a nonzero status for the given type. CountStudentWill counts
            // all of them; the other columns count statuses 2, 3, 4 and 5. Status 1 has no column
            // of its own, and with no matching rows the SUM columns come back NULL while the count
            // is 0.
            string sql = string.Format("select count(Status) as CountStudentWill, sum(case when Status=2 then 1 else 0 end) as CountStudentMatriculate2, sum(case when Status=3 then 1 else 0 end) as CountStudentMatriculate, sum(case when Status=4 then 1 else 0 end) as CountStudentMatriculate4, sum(case when Status=5 then 1 else 0 end) as CountStudentMatriculate5 from dbo.WillPick where HighSchoolMatriculateTypeCode='{0}' and Status <>0", EscapeSql(highSchoolMatriculateTypeCode));
            DataTable table = new DataTable();
            table = DataExchangeBridge.FillDataTable(sql);
            table.TableName = "CountStudentWill";
            return table;
        }

        /// <summary>
        /// 获取审核记录表 
        /// </summary>
        public DataTable GetAuditRecord(string eduId,string wiiCode,string batch,string type)
        {
            
            // "6" selects the range 2 to 4, e.g. picks with statuses 2, 3 and 4 but not 5.
            if (type == "6")
            {
                type = "[Status] >=2 and [Status]<5";
            }
            else
            {
                // A numeric value is inserted bare, e.g. "3" gives "[Status]=3"; anything else is
                // escaped and quoted, e.g. "x" gives "[Status]='x'".
                type = "[Status]=" + (IsNumberList(type) ? type : "'" + EscapeSql(type) + "'");
            }
            // Inner joins throughout, so a student must have rows in every listed table, including
            // a pick, to appear; the status filter is applied through the WillPick subquery.
            string sql = string.Format("select F.StudentWillID,A.StudentId,F.HighSchoolMatriculateTypeCode,StudentName,  "
                                       + "B.CodeName as Sex,D.CodeName as StudentType,ArchiveCode,  "  
                                       + "ChineseResult,Chinese,ArithResult,Arith,EnglishResult,English,PhysicsResult,Physics,  "          
                                       + "ChemistryResult,Chemistry,SynthetizeResult,Synthetize,SumScoreResult,SumScore,PhysicalEducation,AddingScore,CombinedScoreResult,  " 
                                       + "CombinedScore,PhysicsExperimentResult,ChemistryExperimentResult,  " 
                                       + "InformationTechnique,SynthetizeEducation ,AccountId,G.Status,G.Memo,G.WillPickTypeID  " 
                                       + "from Student A,C_SexType B,HighSchoolStudent C,C_StudentType D,  " 
                                       + "StudentExamResultSummary E,HighSchoolStudentWill F,WillPick G  " 
                                       + "where A.SexTypeCode = B.SexTypeCode  " 
                                       + "and A.StudentId = C.StudentId  " 
                                       + "and C.StudentTypeCode = D.StudentTypeCode  " 
                                       + "and A.StudentId = E.StudentId  " 
                                       + "and A.StudentId in (select StudentId from HighSchoolStudentWill)  " 
                                       + "and A.StudentId = F.StudentId  " 
                                       + "and F.StudentWillID = G.StudentWillID  " 
                                       + "and F.StudentWillID in (select StudentWillID from WillPick   "
                                       + "where  {0})", type);
            if (eduId != "0")
            {
                sql += string.Format(" and C.SignUpCode like '{0}%' ", EscapeSql(eduId));
            }
            if (wiiCode != "")
            {
                sql += string.Format(" and F.HighSchoolMatriculateTypeCode = '{0}' ", EscapeSql(wiiCode));
            }
            if (batch != "0")
            {
                sql += string.Format(" and F.BatchCode = '{0}' ", EscapeSql(batch));
            }
            sql += "order by E.SubjectOrderScore desc";
            DataTable table = new DataTable();
            table = DataExchangeBridge.FillDataTable(sql);
            table.TableName = "StudentWillPick";
            return table;
        }
        /// <summary>
        /// 获取审核记录表 
        /// </summary>
        public DataTable GetSchoolAuditRecord(string eduId, string wiiCode, string batch, string type,int schoolId,int uType,string mType)
        {
            // Collects the one parameter that the fallback status branch needs; it stays empty for
            // the fixed cases.
            Collection<SqlParameter> parameters = new Collection<SqlParameter>();
            // Empty means statuses 2 and 3, "3" means 3 and above, "2" and "5" match exactly; any
            // other value is bound as @Status instead of being written into the text.
            if (type == "")
            {
                type = " [Status] in(2,3)";
            }
            else if (type == "3")
            {
                type = " [Status]>=3";
            }
            else if (type == "2")
            {
                type = " [Status]=2";
            }
            else if (type == "5")
            {
                type = " [Status]=5";
            }
            else
            {
                parameters.Add(new SqlParameter("@Status", type));
                type = " [Status]=@Status";
            }

            // Adds HighSchoolMatriculateType H so the result can be limited by the owning
            // organisation and the matriculate type.
            string sql = string.Format("select F.StudentWillID,A.StudentId,F.HighSchoolMatriculateTypeCode,StudentName,  "
                                       + "B.CodeName as Sex,D.CodeName as StudentType,ArchiveCode,C.GraduateSchoolName,  "
                                       + "ChineseResult,Chinese,ArithResult,Arith,EnglishResult,English,PhysicsResult,Physics,  "
                                       + "ChemistryResult,Chemistry,SynthetizeResult,Synthetize,SumScoreResult,SumScore,PhysicalEducation,AddingScore,CombinedScoreResult,  "
                                       + "CombinedScore,PhysicsExperimentResult,ChemistryExperimentResult,  "
                                       + "InformationTechnique,SynthetizeEducation ,AccountId,G.Status,G.Memo,G.WillPickTypeID   "
                                       + "from Student A,C_SexType B,HighSchoolStudent C,C_StudentType D,  "
                                       + "StudentExamResultSummary E,HighSchoolStudentWill F,WillPick G,HighSchoolMatriculateType H  "
                                       + "where A.SexTypeCode = B.SexTypeCode  "
                                       + "and A.StudentId = C.StudentId  "
                                       + "and C.StudentTypeCode = D.StudentTypeCode  "
                                       + "and A.StudentId = E.StudentId  "
                                       + "and A.StudentId in (select StudentId from HighSchoolStudentWill)  "
                                       + "and A.StudentId = F.StudentId  "
                                       + "and F.StudentWillID = G.StudentWillID  "
                                       + "and F.StudentWillID in (select StudentWillID from WillPick   "
                                       + "where {0} ) and F.HighSchoolMatriculateTypeCode = H.HighSchoolMatriculateTypeCode ", type);
            // uType 1 restricts to organisations whose parent is schoolId and whose OrgType is 3;
            // other user types restrict to schoolId itself only when it is positive, and a value
            // of 0 or less leaves every organisation in.
            if (uType == 1)
            {
                if (schoolId > 0 && uType == 3)
                {
                    // schoolId is an int, so it can be formatted straight into the SQL without
                    // quoting.
                    sql += string.Format("and H.OrgId = {0} ", schoolId);
                }
                else
                {
                    sql += string.Format("and H.OrgId in (select OrgId from CityOrg where ParentOrgId = {0} and OrgType=3) ", schoolId);
                }
            }
            else
            {
                if (schoolId > 0)
                {
                    sql += string.Format("and H.OrgId = {0} ", schoolId);
                }
            }

            if (eduId != "0")
            {
                sql += string.Format(" and C.SignUpCode like '{0}%' ", EscapeSql(eduId));
            }
            if (wiiCode != "")
            {
                sql += string.Format(" and F.HighSchoolMatriculateTypeCode = '{0}' ", EscapeSql(wiiCode));
            }
            if (batch != "0")
            {
                sql += string.Format(" and F.BatchCode = '{0}' ", EscapeSql(batch));
            }
            // An empty mType means every matriculate type.
            if (mType != "")
            {
                sql += string.Format(" and H.MatriculateTypeID = '{0}' ", EscapeSql(mType));
            }
            sql += "order by E.SubjectOrderScore desc";
            DataTable table = new DataTable();
            // Unlike the FillDataTable calls, this overload carries the parameter collection,
            // which the @Status branch relies on.
            table = DataExchangeBridge.ExecuteDataTable(sql, CommandType.Text, parameters);
            table.TableName = "StudentWillPick";
            return table;
        }
        /// <summary>
        /// 获取审核记录表 导出Excel
        /// </summary>
        public DataTable Export(string eduId, string wiiCode, string batch, string type, int schoolId, int uType, string mType)
        {
            // Same status mapping as GetSchoolAuditRecord, but qualified with G because here the
            // status test sits in the main WHERE clause, not in a subquery.
            Collection<SqlParameter> parameters = new Collection<SqlParameter>();
            if (type == "")
            {
                type = " G.[Status] in(2,3)";
            }
            else if (type == "3")
            {
                type = "  G.[Status]>=3";
            }
            else if (type == "2")
            {
                type = "  G.[Status]=2";
            }
            else if (type == "5")
            {
                type = "  G.[Status]=5";
            }
            else
            {
                parameters.Add(new SqlParameter("@Status", type));
                type = "  G.[Status]=@Status";
            }

            string sql = string.Format("select F.StudentWillID,A.StudentId,F.HighSchoolMatriculateTypeCode,StudentName, "
                                       + "B.CodeName as Sex,D.CodeName as StudentType,ArchiveCode,C.GraduateSchoolName,A.CorrespondAddress,I.MemberName,I.ContactTel,I.HouseholdAddress,H.HighSchoolMatriculateTypeName, "
                                       + "ChineseResult,Chinese,ArithResult,Arith,EnglishResult,English,PhysicsResult,Physics,  "
                                       + "ChemistryResult,Chemistry,SynthetizeResult,Synthetize,SumScoreResult,SumScore,PhysicalEducation, "
                                       + "AddingScore,CombinedScoreResult,CombinedScore,PhysicsExperimentResult,ChemistryExperimentResult, "
                                       + "InformationTechnique,SynthetizeEducation ,AccountId,G.Status,G.Memo,G.WillPickTypeID   "
                                       + "from Student A  "
                                       + "left join C_SexType B on B.SexTypeCode = A.SexTypeCode  "
                                       + "left join HighSchoolStudent C ON A.StudentId = C.StudentId   "
                                       + "left join C_StudentType D ON C.StudentTypeCode = D.StudentTypeCode  "
                                       + "left join StudentExamResultSummary E on A.StudentId = E.StudentId  "
                                       + "left join HighSchoolStudentWill F on A.StudentId = F.StudentId  "
                                       + "left join WillPick G on F.StudentWillID = G.StudentWillID  "
                                       + "left join HighSchoolMatriculateType H  "
                                       + "on F.HighSchoolMatriculateTypeCode = H.HighSchoolMatriculateTypeCode  "
                                       + "left join (select StudentId,MemberName,ContactTel,HouseholdAddress from dbo.StudentFamilyMember where FamilyMemberId in( select Min(FamilyMemberId) from  dbo.StudentFamilyMember group by StudentId)) I on I.StudentId=A.StudentId where {0} ", type);
            // Same organisation scoping as the on-screen audit query, so the export matches what
            // that screen lists for the same arguments.
            if (uType == 1)
            {
                if (schoolId > 0 && uType == 3)
                {
                    sql += string.Format("and H.OrgId = {0} ", schoolId);
                }
                else
                {
                    sql += string.Format("and H.OrgId in (select OrgId from CityOrg where ParentOrgId = {0} and OrgType=3) ", schoolId);
                }
            }
            else
            {
                if (schoolId > 0)
                {
                    sql += string.Format("and H.OrgId = {0} ", schoolId);
                }
            }

            if (eduId != "0")
            {
                sql += string.Format(" and C.SignUpCode like '{0}%' ", EscapeSql(eduId));
            }
            if (wiiCode != "")
            {
                sql += string.Format(" and F.HighSchoolMatriculateTypeCode = '{0}' ", EscapeSql(wiiCode));
            }
            if (batch != "0")
            {
                sql += string.Format(" and F.BatchCode = '{0}' ", EscapeSql(batch));
            }
            if (mType != "")
            {
                sql += string.Format(" and H.MatriculateTypeID = '{0}' ", EscapeSql(mType));
            }
            sql += "order by E.SubjectOrderScore desc";
            DataTable table = new DataTable();
            table = DataExchangeBridge.ExecuteDataTable(sql, CommandType.Text, parameters);
            // Named "Export" to keep it apart from the "StudentWillPick" tables that the other
            // queries return.
            table.TableName = "Export";
            return table;
        }
        /// <summary>
        /// 更改录取表中的状态
        /// </summary>
        public bool UpdateWillPickStatus(string studentWillID, string status,OperationHistory operationHistory)
        {
            // Both values are spliced in unquoted, so each must be a digit list; e.g. status "3"
            // and id "42" give "set [Status] = 3 where StudentWillID = 42".
            if (!IsNumberList(status) || !IsNumberList(studentWillID))
            {
                return false;
            }
            string sql = string.Format("update WillPick set [Status] = {0} "
                                       + " where StudentWillID = {1}", status, studentWillID);
            try
            { 
                // The update runs before the history insert; if the insert fails the method
                // returns false, but the status change is not undone here.
                DataExchangeBridge.ExecuteSql(sql);
                operationHistoryHelper.AddOperationHistoryNoAccountId(operationHistory);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 更改录取表中的状态
        /// </summary>
        public bool UpdateWillPick(string studentWillID,OperationHistory operationHistory)
        {
            // Resets a pick to status 1; the id is quoted and escaped instead of being checked as
            // a number.
            string sql = string.Format("update WillPick set Status=1 where studentWillID = '{0}'", EscapeSql(studentWillID));
            try
            { 
                DataExchangeBridge.ExecuteSql(sql);
                // Logged through the same helper as UpdateWillPickStatus; a logging failure
                // returns false after the update has already run.
                operationHistoryHelper.AddOperationHistoryNoAccountId(operationHistory);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 添加审核记录
        /// </summary>
        public void AddAuditRecord(AuditRecord auditRecord)
        {
            // Every field is converted to text, escaped and quoted, including AuditTime, so the
            // database converts those strings to the column types.
            string sql = string.Format(
                "insert into AuditRecord(BatchCode,AccountId,AuditStatus,[Desc],AuditTime,AuditRecordType) " 
                + "  values ('{0}','{1}','{2}','{3}','{4}','{5}')", EscapeSql(auditRecord.BatchCode), EscapeSql(auditRecord.AccountId),
                EscapeSql(auditRecord.AuditStatus), EscapeSql(auditRecord.Desc), EscapeSql(auditRecord.AuditTime), EscapeSql(auditRecord.AuditRecordType));
            // No try/catch here, so a database error reaches the caller as an exception.
            DataExchangeBridge.ExecuteSql(sql);
        }

        /// <summary>
        /// 查询学生录取信息
        /// </summary>
        public DataTable GetStudentWillPick(string wiiCode,string order)
        {
            // Inner joins limited to picks with status 1, 3 or 5, and it also returns the pick's
            // AccountId.
            string sql = "select F.StudentWillID,A.StudentId,F.HighSchoolMatriculateTypeCode,"
                        + "StudentName,B.CodeName as Sex,D.CodeName as StudentType,ArchiveCode,  "
                        + "ChineseResult,Chinese,ArithResult,Arith,EnglishResult,English,PhysicsResult,Physics,  "
                        + "ChemistryResult,Chemistry,SynthetizeResult,Synthetize,SumScoreResult,SumScore,PhysicalEducation,AddingScore,CombinedScoreResult,  "
                        + "CombinedScore,PhysicsExperimentResult,ChemistryExperimentResult,  "
                        + "InformationTechnique,SynthetizeEducation ,G.AccountId,G.Status  "
                        + "from Student A,C_SexType B,HighSchoolStudent C,C_StudentType D,  "
                        + "StudentExamResultSummary E,HighSchoolStudentWill F,WillPick G  "
                        + "where A.SexTypeCode = B.SexTypeCode  "
                        + "and A.StudentId = C.StudentId  "
                        + "and C.StudentTypeCode = D.StudentTypeCode  "
                        + "and A.StudentId = E.StudentId  "
                        + "and A.StudentId in (select StudentId from HighSchoolStudentWill)  "
                        + "and A.StudentId = F.StudentId  "
                        + "and F.StudentWillID = G.StudentWillID  "
                        + "and G.Status in (1,3,5)";
            if (wiiCode != "")
            {
                sql += string.Format(" and F.HighSchoolMatriculateTypeCode = '{0}' ", EscapeSql(wiiCode));
            }
            if (order != "0")
            {
                sql += string.Format(" and F.WillOrder = '{0}' ", EscapeSql(order));
            }

            // Ascending order, the reverse of the six-argument overload, so the lowest
            // SubjectOrderScore comes first.
            sql += "order by SubjectOrderScore asc";
            DataTable table = new DataTable();
            table = DataExchangeBridge.FillDataTable(sql);
            table.TableName = "StudentWillPick";
            return table;
        }
        /// <summary>
        /// 根据条件学生填报志愿信息
        /// </summary>
        public DataTable GetStudentAspiration(string orgId,string classId,string archiveCode)
        {
            // Lists every will of each student with the name of the admission type; a student with
            // several wills appears once per will.
            string sql = "select A.StudentId,StudentName,SignUpCode,ArchiveCode,GraduateSchoolName,  "
                        + "BatchCode,C.HighSchoolMatriculateTypeCode,WillOrder,HighSchoolMatriculateTypeName  "
                        + "from Student A,HighSchoolStudent B,HighSchoolStudentWill C,HighSchoolMatriculateType D  "
                        + "where A.StudentId = B.StudentId  "
                        + "and A.StudentId = C.StudentId  "
                        + "and C.HighSchoolMatriculateTypeCode = D.HighSchoolMatriculateTypeCode";
            if (orgId != "")
            {
                sql += string.Format(" and B.OrgId = '{0}' ", EscapeSql(orgId));
            }
            if (classId != "")
            {
                sql += string.Format(" and A.ClassId = '{0}' ", EscapeSql(classId));
            }
            if (archiveCode != "")
            {
                // Substring match, e.g. "034" finds any archive code that contains "034".
                sql += string.Format(" and B.ArchiveCode like '%{0}%' ", EscapeSql(archiveCode));
            }
            // Groups rows by organisation, then by sign-up code.
            sql += " order by B.OrgId,SignUpCode asc"; 
            DataTable table = new DataTable();
            table = DataExchangeBridge.FillDataTable(sql);
            table.TableName = "StudentAspiration";
            return table;
        }

        /// <summary>
        /// 统计各录取类型批次中各状态的录取人数
        /// </summary>
        public DataTable GetAdmitCount()
        {
            // One row per type-batch pairing. Each status column is a correlated count of picks
            // with that type and status whose will belongs to the same batch, e.g. status3 counts
            // picks with Status 3 for that type in that batch.
            string sql = "select A.HighSchoolMatriculateTypeCode,BatchName,HighSchoolMatriculateTypeName,MatriculateTypeName,  "
                        + "(select count(*) from WillPick F where A.HighSchoolMatriculateTypeCode =  F.HighSchoolMatriculateTypeCode and F.Status = 1 and F.StudentWillID in (select StudentWillID from HighSchoolStudentWill where HighSchoolStudentWill.BatchCode = D.BatchCode)) as status1,  "
                        + "(select count(*) from WillPick F where A.HighSchoolMatriculateTypeCode =  F.HighSchoolMatriculateTypeCode and F.Status = 2 and F.StudentWillID in (select StudentWillID from HighSchoolStudentWill where HighSchoolStudentWill.BatchCode = D.BatchCode)) as status2,  "
                        + "(select count(*) from WillPick F where A.HighSchoolMatriculateTypeCode =  F.HighSchoolMatriculateTypeCode and F.Status = 3 and F.StudentWillID in (select StudentWillID from HighSchoolStudentWill where HighSchoolStudentWill.BatchCode = D.BatchCode)) as status3,  "
                        + "(select count(*) from WillPick F where A.HighSchoolMatriculateTypeCode =  F.HighSchoolMatriculateTypeCode and F.Status = 4 and F.StudentWillID in (select StudentWillID from HighSchoolStudentWill where HighSchoolStudentWill.BatchCode = D.BatchCode)) as status4,  "
                        + "(select count(*) from WillPick F where A.HighSchoolMatriculateTypeCode =  F.HighSchoolMatriculateTypeCode and F.Status = 5 and F.StudentWillID in (select StudentWillID from HighSchoolStudentWill where HighSchoolStudentWill.BatchCode = D.BatchCode)) as status5  "
                        + "from HighSchoolMatriculateTypeBatch A  "
                        + "left join HighSchoolMatriculateType B  "
                        + "on  A.HighSchoolMatriculateTypeCode = B.HighSchoolMatriculateTypeCode  "
                        + "left join MatriculateType C  "
                        + "on B.MatriculateTypeID = C.MatriculateTypeID  "
                        + "left join Batch D  "
                        + "on A.BatchCode = D.BatchCode  "
                        + "order by A.HighSchoolMatriculateTypeCode asc ";
            DataTable table = new DataTable();
            table = DataExchangeBridge.FillDataTable(sql);
            table.TableName = "AdmitCount";
            return table;
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string EscapeSql(object value)
        {
            // Doubles single quotes so a value stays inside its quoted literal, e.g. "O'Neil"
            // becomes "O''Neil"; Convert.ToString turns a null object into an empty string.
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// 判断是否只含数字、逗号和空格
        /// </summary>
        private static bool IsNumberList(string value)
        {
            // A null value counts as a valid list, and an empty string also passes because the
            // loop never runs.
            if (value == null)
            {
                return true;
            }
            foreach (char ch in value)
            {
                // Accepts only digits, commas and spaces, e.g. "1, 2,3" passes and "1-2" or "1.5"
                // fails; char.IsDigit also accepts Unicode decimal digits outside 0-9.
                if (!char.IsDigit(ch) && ch != ',' && ch != ' ')
                {
                    return false;
                }
            }
            return true;
        }
    }
}
