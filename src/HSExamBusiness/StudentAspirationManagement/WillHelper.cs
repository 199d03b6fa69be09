/*
 * Builds SQL text for queries about students' high school admission wills and their WillPick rows,
 * runs it through DataExchangeBridge, and returns a named DataTable, a scalar, a status message or
 * a success flag. Most query methods start from a fixed select and append " and ..." filters, then
 * a closing order by. The parameter values "0" for the zone and the empty string for the other
 * filters turn a filter off. String values are passed through SqlEscape before being placed inside
 * quoted literals, while one GetStudentWillPick overload sends SqlParameters to a stored procedure
 * instead. GetSpecifyStudentWillPick runs an INSERT ahead of its select in the same batch, so
 * calling it writes rows.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Transactions;
using DxbClient;
using System.Collections.ObjectModel;


namespace HSExamBusiness.StudentAspirationManagement
{
    /// <summary>
    /// Holds no fields, so every call builds and runs its own SQL and instances are
    /// interchangeable.
    /// </summary>
    public class WillHelper
    {
        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value">原始值</param>
        /// <returns>转义后的值</returns>
        private static string SqlEscape(string value)
        {
            // Doubles each single quote so the value can sit inside a '...' literal, e.g. O'Neil
            // becomes O''Neil. Null stays null, and string.Format or + then renders it as empty
            // text.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 得到学生志愿列表
        /// </summary>
        /// <param name="zoneCode">地区代码</param>
        /// <param name="willCode">志愿批次代码</param>
        /// <param name="order">录取批次顺序</param>
        /// <returns>学生志愿列表</returns>
        public DataTable GetStudentWillPick(string zoneCode,string willCode,string batchCode,string order,string minScoreLevel,string status)
        {
            // Left joins each student to sex, student type, exam summary, will (F) and pick (G)
            // rows, then keeps the wills with the requested batch and will order. The not in
            // removes every student who has a WillPick row with nonzero Status on any of their
            // wills, this one included.
            string sql = "select isnull(G.Status,0) as Status, F.StudentWillID,A.StudentId,F.HighSchoolMatriculateTypeCode,StudentName,B.CodeName as Sex, D.CodeName as StudentType,ArchiveCode,  ChineseResult,Chinese,ArithResult,Arith,EnglishResult,English,PhysicsResult,Physics, ChemistryResult,Chemistry,SynthetizeResult,Synthetize,SumScoreResult,SumScore,PhysicalEducation, AddingScore,CombinedScoreResult, CombinedScore,PhysicsExperimentResult,ChemistryExperimentResult, InformationTechnique,SynthetizeEducation,G.AccountId,G.WillPickTypeID  from Student A left join C_SexType B on A.SexTypeCode = B.SexTypeCode left join HighSchoolStudent C on A.StudentId = C.StudentId  left join C_StudentType D on C.StudentTypeCode = D.StudentTypeCode left join StudentExamResultSummary E on A.StudentId = E.StudentId  left join HighSchoolStudentWill F on A.StudentId = F.StudentId left join  dbo.WillPick G on G.StudentWillID=F.StudentWillID where F.BatchCode='"+SqlEscape(batchCode)+"' and  F.WillOrder ='"+SqlEscape(order)+"' and F.StudentId not in(select StudentId from  HighSchoolStudentWill where StudentWillID in(select StudentWillID from dbo.WillPick where Status<>0 ))";
            // A status of "1" keeps wills with no pick row or a Status below 2. Any other value,
            // null included, keeps only Status 1.
            if (status == "1")
            {
                // isnull counts a will without a WillPick row as Status 0, so such wills pass this
                // filter.
                sql += " and isnull(G.Status,0)<2 ";
            }
            else
            {
                sql += " and G.Status=1";
            }

            // Matches by prefix, so zoneCode "3201" keeps SignUpCode values such as "320105". A
            // null zoneCode is not "0", so it adds like '%', which keeps every non-null
            // SignUpCode.
            if (zoneCode != "0")
            {
               sql += string.Format(" and C.SignUpCode like '{0}%' ", SqlEscape(zoneCode));
            }
            // An empty willCode means any matriculate type. A null willCode is not "" and ends up
            // as = ''.
            if (willCode != "")
            {
                sql += string.Format(" and F.HighSchoolMatriculateTypeCode = '{0}' ",SqlEscape(willCode));
            }
            if (minScoreLevel != "")
            {
                // Compares grade strings under the column's collation. With "B+" the filter keeps
                // values up to 'B+' but drops a bare 'B', so 'A' and 'B+' pass while 'B' and 'C'
                // fail. With "B" the limit becomes 'B+', and 'B' passes.
                if (minScoreLevel.IndexOf("+")>-1)
                {
                sql += string.Format(" and E.CombinedScoreResult<='{0}' and E.CombinedScoreResult<>'{1}' ", SqlEscape(minScoreLevel), SqlEscape(minScoreLevel.Substring(0, 1)));
                }
                else
                {
                sql += string.Format(" and E.CombinedScoreResult<= '{0}+' ", SqlEscape(minScoreLevel));    
                }
            }
            // Sorts the highest SubjectOrderScore first. SQL Server treats NULL as lowest, so
            // students without an exam summary come last.
            sql += "order by E.SubjectOrderScore desc";
            DataTable dt = new DataTable();
            dt = DataExchangeBridge.FillDataTable(sql);
            // Gets the same table name as the other GetStudentWillPick overloads, so the name does
            // not show which overload built the table.
            dt.TableName = "StudentWillPick";
            return dt;
        }

        /// <summary>
        /// 得到学生志愿列表
        /// </summary>
        /// <param name="zoneCode">地区代码</param>
        /// <param name="willCode">志愿批次代码</param>
        /// <param name="order">录取批次顺序</param>
        /// <returns>学生志愿列表</returns>
        public DataTable GetStudentWillPick(string zoneCode, string willCode, string batchCode, string order, string minScoreLevel)
        {
            // Hands the filtering to the Luqu_GetStudentWill procedure. No escaping is needed
            // because the values travel as parameters, and this overload takes no status.
            DataTable dt = new DataTable();
            Collection<SqlParameter> sqlParamCollection = new Collection<SqlParameter>();
            // In ADO.NET a SqlParameter whose Value is null is not sent, so a null argument leaves
            // the procedure to use its default for that parameter or fail.
            sqlParamCollection.Add(new SqlParameter("@ZoneCode", zoneCode));
            sqlParamCollection.Add(new SqlParameter("@MatriculateTypeCode", willCode));
            sqlParamCollection.Add(new SqlParameter("@BatchCode", batchCode));
            sqlParamCollection.Add(new SqlParameter("@Order", order));
            sqlParamCollection.Add(new SqlParameter("@MinScoreLevel", minScoreLevel));
            dt = DataExchangeBridge.ExecuteDataTable<SqlParameter>("Luqu_GetStudentWill", CommandType.StoredProcedure, sqlParamCollection);
            dt.TableName = "StudentWillPick";
            return dt;
        }

        /// <summary>
        /// 得到学生志愿列表
        /// </summary>
        /// <param name="zoneCode">地区代码</param>
        /// <param name="willCode">志愿批次代码</param>
        /// <param name="order">录取批次顺序</param>
        /// <returns>学生志愿列表</returns>
        public DataTable GetStudentWillPickAudit(string zoneCode, string willCode, string batchCode, string order, string minScoreLevel,string status)
        {
            // Same query as the six-argument GetStudentWillPick but without the not in, so
            // students who already have a nonzero pick on another will still appear.
            string sql = "select isnull(G.Status,0) as Status, F.StudentWillID,A.StudentId,F.HighSchoolMatriculateTypeCode,StudentName,B.CodeName as Sex, D.CodeName as StudentType,ArchiveCode,  ChineseResult,Chinese,ArithResult,Arith,EnglishResult,English,PhysicsResult,Physics, ChemistryResult,Chemistry,SynthetizeResult,Synthetize,SumScoreResult,SumScore,PhysicalEducation, AddingScore,CombinedScoreResult, CombinedScore,PhysicsExperimentResult,ChemistryExperimentResult, InformationTechnique,SynthetizeEducation,G.AccountId,G.WillPickTypeID  from Student A left join C_SexType B on A.SexTypeCode = B.SexTypeCode left join HighSchoolStudent C on A.StudentId = C.StudentId  left join C_StudentType D on C.StudentTypeCode = D.StudentTypeCode left join StudentExamResultSummary E on A.StudentId = E.StudentId  left join HighSchoolStudentWill F on A.StudentId = F.StudentId left join  dbo.WillPick G on G.StudentWillID=F.StudentWillID where F.BatchCode='" + SqlEscape(batchCode) + "' and  F.WillOrder ='" + SqlEscape(order) + "'";
            // Uses the same status rule as GetStudentWillPick: "1" keeps unpicked wills and Status
            // below 2, and anything else keeps Status 1.
            if (status == "1")
            {
                sql += " and isnull(G.Status,0)<2 ";
            }
            else
            {
                sql += " and G.Status=1";
            }
            if (zoneCode != "0")
            {
                sql += string.Format(" and C.SignUpCode like '{0}%' ", SqlEscape(zoneCode));
            }
            if (willCode != "")
            {
                sql += string.Format(" and F.HighSchoolMatriculateTypeCode = '{0}' ", SqlEscape(willCode));
            }
            // Uses the same grade-limit rule as GetStudentWillPick, with "+" marking a limit that
            // excludes the bare letter.
            if (minScoreLevel != "")
            {
                if (minScoreLevel.IndexOf("+") > -1)
                {
                    sql += string.Format(" and E.CombinedScoreResult<='{0}' and E.CombinedScoreResult<>'{1}' ", SqlEscape(minScoreLevel), SqlEscape(minScoreLevel.Substring(0, 1)));
                }
                else
                {
                    sql += string.Format(" and E.CombinedScoreResult<= '{0}+' ", SqlEscape(minScoreLevel));
                }
            }
            sql += "order by E.SubjectOrderScore desc";
            DataTable dt = new DataTable();
            dt = DataExchangeBridge.FillDataTable(sql);
            dt.TableName = "StudentWillPick";
            return dt;
        }

        /// <summary>
        /// 保存志愿
        /// </summary>
        /// <param name="sql">要执行的SQL语句</param>
        /// <returns>返回结果</returns>
        public Boolean Save(string sql)
        {
            // Runs the caller's SQL exactly as given, with no escaping, so any quoting is the
            // caller's job. Every exception is turned into false, so the error detail is lost. The
            // method returns true whether or not any rows changed.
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

        /// <summary>
        /// 得到学生志愿列表
        /// </summary>
        /// <param name="zoneCode">地区代码</param>
        /// <param name="willCode">志愿批次代码</param>
        /// <param name="order">录取批次顺序</param>
        /// <returns>学生志愿列表</returns>
        public DataTable GetStudentWillPick(string zoneCode, string willCode, string batchCode, string order)
        {
            // Adds G.Memo to the columns. The not in here only counts nonzero picks on wills whose
            // batch and order both differ from the requested ones. With batch b and order 1, a
            // pick on batch b2 order 2 removes the student, but a pick on batch b order 2 does
            // not.
            string sql = @"select isnull(G.Status,0) as Status, F.StudentWillID,A.StudentId,F.HighSchoolMatriculateTypeCode,StudentName,B.CodeName as Sex, D.CodeName as StudentType,ArchiveCode,  ChineseResult,Chinese,ArithResult,Arith,EnglishResult,English,PhysicsResult,
                            Physics, ChemistryResult,Chemistry,SynthetizeResult,Synthetize,SumScoreResult,SumScore,PhysicalEducation,
                            AddingScore,CombinedScoreResult, CombinedScore,PhysicsExperimentResult,ChemistryExperimentResult,
                            InformationTechnique,SynthetizeEducation,G.AccountId,G.Memo,G.WillPickTypeID  from Student A 
                            left join C_SexType B on A.SexTypeCode = B.SexTypeCode left join HighSchoolStudent C on A.StudentId = C.StudentId 
                            left join C_StudentType D on C.StudentTypeCode = D.StudentTypeCode left join StudentExamResultSummary E on A.StudentId = E.StudentId 
                            left join HighSchoolStudentWill F on A.StudentId = F.StudentId left join  dbo.WillPick G on G.StudentWillID=F.StudentWillID 
                            where F.BatchCode='" + SqlEscape(batchCode) + "' and  F.WillOrder ='" + SqlEscape(order) +
                            "' and F.StudentId not in(select StudentId from  HighSchoolStudentWill where StudentWillID in(select StudentWillID from dbo.WillPick where Status<>0) " +
                            " and BatchCode<>'" + SqlEscape(batchCode) + "' and WillOrder<>'" + SqlEscape(order) + "')";
            // Keeps Status values 2, 3 and 4. A will with no WillPick row has a NULL G.Status and
            // fails this test, so only wills that have a pick row are returned.
            sql += " And G.Status>=2 and G.Status<5";

            // A zone of "0" means all zones. Any other value is matched as a SignUpCode prefix.
            if (zoneCode != "0")
            {
                sql += string.Format(" and C.SignUpCode like '{0}%' ", SqlEscape(zoneCode));
            }
            if (willCode != "")
            {
                sql += string.Format(" and F.HighSchoolMatriculateTypeCode = '{0}' ", SqlEscape(willCode));
            }
            sql += "order by E.SubjectOrderScore desc";
            DataTable dt = new DataTable();
            dt = DataExchangeBridge.FillDataTable(sql);
            dt.TableName = "StudentWillPick";
            return dt;
        }

        /// <summary>
        /// 得到学生志愿列表
        /// </summary>
        /// <param name="zoneCode">地区代码</param>
        /// <param name="willCode">志愿批次代码</param>
        /// <param name="archiveCodes">档案编号，以逗号分隔</param>
        /// <returns>学生志愿列表</returns>
        public DataTable GetSpecifyStudentWillPick(string zoneCode, string willCode, string archiveCodes)
        {
            // For each HighSchoolStudent whose ArchiveCode is in the list and who has no will of
            // this type, inserts a will using the lowest BatchCode listed for the type, WillOrder
            // 1, the current time and FillUserID 38. If the type has no batch rows, the subquery
            // yields NULL for the batch.
            string sql = @" INSERT INTO [dbo].[HighSchoolStudentWill]([StudentId],[BatchCode],[HighSchoolMatriculateTypeCode],[WillOrder],[FillTime],[FillUserID])" +
            "Select StudentId,(select min(Batchcode) from dbo.HighSchoolMatriculateTypeBatch where HighSchoolMatriculateTypeCode='"+SqlEscape(willCode)+"') as batchcode,'"+ SqlEscape(willCode) + "' as HighSchoolMatriculateTypeCode,1 as [order],GetDate(),38 from dbo.HighSchoolStudent H " +
            " where H.StudentId not in (select StudentId from dbo.HighSchoolStudentWill where HighSchoolMatriculateTypeCode='"+SqlEscape(willCode)+"') "+ 
            " and H.ArchiveCode in ('" + SqlEscape(archiveCodes).Replace(",", "','") + "')";
 
            // Follows the INSERT in the same batch, so wills just inserted are visible to this
            // select. The derived F keeps only the lowest StudentWillID of this type for each
            // student, which gives one row per student even when the student has several such
            // wills. The not in uses the same nonzero-pick exclusion as GetStudentWillPick.
            sql += "select isnull(G.Status,0) as Status, F.StudentWillID,A.StudentId,F.HighSchoolMatriculateTypeCode,StudentName,B.CodeName as Sex, D.CodeName as StudentType,ArchiveCode,  ChineseResult,Chinese,ArithResult,Arith,EnglishResult,English,PhysicsResult,Physics, ChemistryResult,Chemistry,SynthetizeResult,Synthetize,SumScoreResult,SumScore,PhysicalEducation, AddingScore,CombinedScoreResult, CombinedScore,PhysicsExperimentResult,ChemistryExperimentResult, InformationTechnique,SynthetizeEducation from Student A left join C_SexType B on A.SexTypeCode = B.SexTypeCode left join HighSchoolStudent C on A.StudentId = C.StudentId  left join C_StudentType D on C.StudentTypeCode = D.StudentTypeCode left join StudentExamResultSummary E on A.StudentId = E.StudentId  left join (select StudentId,Min(StudentWillID) as StudentWillID, HighSchoolMatriculateTypeCode from [dbo].[HighSchoolStudentWill]  where [HighSchoolMatriculateTypeCode]='" + SqlEscape(willCode) + "' group by StudentId,HighSchoolMatriculateTypeCode  ) F on A.StudentId = F.StudentId left join  dbo.WillPick G on G.StudentWillID=F.StudentWillID where F.StudentId not in(select StudentId from  HighSchoolStudentWill where StudentWillID in(select StudentWillID from dbo.WillPick where Status<>0))";
            if (zoneCode != "0")
            {
                sql += string.Format(" and C.SignUpCode like '{0}%' ", SqlEscape(zoneCode));
            }
            if (willCode != "")
            {
                sql += string.Format(" and F.HighSchoolMatriculateTypeCode = '{0}' ", SqlEscape(willCode));
            }
            // Split without RemoveEmptyEntries returns at least one element, so an empty string
            // yields in (''), which matches only blank archive codes. PickUpQuery handles an empty
            // string differently.
            string[] archiveCode = archiveCodes.Split(',');
            if (archiveCode.Length>0)
            {
                sql += " and ArchiveCode in (";
                foreach (string str in archiveCode)
                {
                    sql += string.Format("'{0}',",SqlEscape(str));
                }
                // Drops the comma left after the last item, so 'A1','A2', becomes 'A1','A2'.
                sql = sql.TrimEnd(',');
                sql += " )";
            }
            sql += "order by E.SubjectOrderScore desc";
            DataTable dt = new DataTable();
            dt = DataExchangeBridge.FillDataTable(sql);
            // Named differently from the GetStudentWillPick results.
            dt.TableName = "SpecifyStudentWillPick";
            return dt;
        }

        /// <summary>
        /// 得到志愿审核列表
        /// </summary>
        /// <param name="status">填报状态</param>
        /// <returns>学生志愿列表</returns>
        public DataTable GetAuditList(string status)
        {
            // Returns one row per distinct type, batch, batch name, will order and minimum score
            // among WillPick rows with the given Status, so many students collapse into a single
            // row for each will group. MinScore matches SchoolCode against the matriculate type
            // code and is NULL when no score row exists.
            string sql = string.Format("select distinct H.HighSchoolMatriculateTypeCode,H.BatchCode,B.BatchName,H.WillOrder,M.MinScore from dbo.WillPick W " +
                                        " left join  dbo.HighSchoolStudentWill H on H.StudentWillID=W.StudentWillID "+
                                        " left join dbo.MinScore M on M.SchoolCode=H.HighSchoolMatriculateTypeCode and M.BatchCode=H.BatchCode and M.[Order]=H.WillOrder " +
                                        " left join dbo.Batch B on B.BatchCode=H.BatchCode where W.Status='{0}'",SqlEscape(status));
            DataTable dt = new DataTable();
            dt = DataExchangeBridge.FillDataTable(sql);
            dt.TableName = "AuditList";
            return dt;
        }

        /// <summary>
        /// 录取情况列表
        /// </summary>
        /// <returns></returns>
        public DataTable GetPickUpList()
        {
            // Groups by type, batch and will order. Total counts will rows, and Count ignores the
            // NULL WillOrder of a type with no wills, which gives 0. Pick counts Status 1 and
            // Picked counts Status 5, so a group with three wills, one at Status 1 and one at
            // Status 5, gives Total 3, Pick 1, Picked 1.
            string sql =
                "select A.HighSchoolMatriculateTypeCode,HighSchoolMatriculateTypeName,E.BatchCode,E.BatchName,C.WillOrder," +
                "Count(C.WillOrder) as Total,SUM(Case when D.Status=1 then 1 else 0 end) as Pick,SUM(Case when D.Status=5 then 1 else 0 end) as Picked," +
                "Case when Max(F.AuditStatus)=1 then '审核通过' when Max(F.AuditStatus)=0 then '审核不通过' when Max(F.AuditStatus)=2   then '待审'  end as AuditStatus,Max(F.[Desc])as DescContent "+
                "from dbo.HighSchoolMatriculateType A left join dbo.HighSchoolMatriculateTypeBatch B on B.HighSchoolMatriculateTypeCode=A.HighSchoolMatriculateTypeCode " +
                "left join dbo.HighSchoolStudentWill C on C.HighSchoolMatriculateTypeCode=B.HighSchoolMatriculateTypeCode and C.BatchCode=B.BatchCode " +
                "left join dbo.WillPick D on D.StudentWillID=C.StudentWillID left join dbo.Batch E on E.BatchCode=B.BatchCode " +
                "left join (select * from dbo.AuditRecord where ID in(select Max(ID) from dbo.AuditRecord where AuditRecordType=1 group by HighSchoolMatriculateTypeCode,BatchCode,WillOrder)) F" +
                " on F.BatchCode=C.BatchCode and F.HighSchoolMatriculateTypeCode=C.HighSchoolMatriculateTypeCode and F.WillOrder=C.WillOrder group by A.HighSchoolMatriculateTypeCode,HighSchoolMatriculateTypeName,E.BatchCode,E.BatchName,C.WillOrder";
            DataTable dt = new DataTable();
            dt = DataExchangeBridge.FillDataTable(sql);
            dt.TableName = "PickUpList";
            return dt;
        }

        /// <summary>
        /// 录取情况列表查询
        /// </summary>
        /// <param name="zonecode">地区代码</param>
        /// <param name="schoolCode">志愿批次</param>
        /// <param name="batchCode">批次代码</param>
        /// <param name="archiveCode">档案编号</param>
        /// <param name="status">填报状态</param>
        /// <param name="minScoreLevel">分数线</param>
        /// <returns>录取情况</returns>
        public DataTable PickUpQuery(string zonecode, string schoolCode, string batchCode, string archiveCode, string status, string minScoreLevel)
        {
            // Takes the family contact from each student's member with the smallest
            // FamilyMemberId. F pairs wills with their WillPick rows through an inner join, so a
            // student gets one row per picked will, and a student with no pick appears once with
            // NULL F columns.
            string sql = string.Format("select A.StudentId,StudentName,L.HighSchoolMatriculateTypeName,B.CodeName as Sex,D.CodeName as StudentType,ArchiveCode,C.GraduateSchoolName,"+
            " A.CorrespondAddress,I.MemberName,I.ContactTel, ChineseResult,Chinese,ArithResult,Arith,EnglishResult,English,PhysicsResult,Physics,ChemistryResult,Chemistry,SynthetizeResult,Synthetize,SumScoreResult,SumScore,PhysicalEducation,AddingScore,CombinedScoreResult,CombinedScore,PhysicsExperimentResult,ChemistryExperimentResult,InformationTechnique,SynthetizeEducation,F.*"+
            " from Student A  left join C_SexType B on B.SexTypeCode = A.SexTypeCode "+
            " left join HighSchoolStudent C ON A.StudentId = C.StudentId left join C_StudentType D ON C.StudentTypeCode = D.StudentTypeCode left join StudentExamResultSummary E on A.StudentId = E.StudentId left join (select StudentId,MemberName,ContactTel from dbo.StudentFamilyMember where FamilyMemberId in( select Min(FamilyMemberId) from  dbo.StudentFamilyMember group by StudentId)) I on I.StudentId=A.StudentId "+
            " left join (select H.StudentId,H.BatchCode,W.*  from dbo.HighSchoolStudentWill H  inner join dbo.WillPick W on W.StudentWillID=H.StudentWillID) F on F.StudentId=A.StudentId "+
            " left join dbo.HighSchoolMatriculateType L on L.HighSchoolMatriculateTypeCode=F.HighSchoolMatriculateTypeCode where 1=1",status);
            
                // An empty status means any status. isnull makes students without a pick count as
                // 0, so a status of "0" returns the students who have not been picked.
                if (status!="")
                {
                    sql += string.Format(" and isnull(F.Status,0)='{0}' ",SqlEscape(status));
                }
                // A zone of "0" skips the filter, and any other value is matched as a SignUpCode
                // prefix.
                if (zonecode != "0")
                {
                    sql += string.Format(" and C.SignUpCode like '{0}%' ", SqlEscape(zonecode));
                }
                if (schoolCode != "")
                {
                    sql += string.Format(" and F.HighSchoolMatriculateTypeCode = '{0}' ", SqlEscape(schoolCode));
                }
                if (batchCode != "")
                {
                    sql += string.Format(" and F.BatchCode = '{0}' ", SqlEscape(batchCode));
                }
                // RemoveEmptyEntries makes an empty string produce no codes, which skips the
                // filter entirely, and it reduces "A1,,A2" to two codes.
                string[] archiveCodes = archiveCode.Split(new char[] {','}, StringSplitOptions.RemoveEmptyEntries);
                if (archiveCodes.Length>0)
                {
                    sql += " and ArchiveCode in (";
                    foreach (string code in archiveCodes)
                    {
                        sql += string.Format("'{0}',", SqlEscape(code));
                    }
                    sql = sql.TrimEnd(',');
                    sql += " )";
                }
                // Uses the grade-limit rule from GetStudentWillPick: with "+" the bare letter is
                // excluded, and without it the limit becomes letter plus "+".
                if (minScoreLevel != "")
                {
                    if (minScoreLevel.IndexOf("+") > -1)
                    {
                        sql += string.Format(" and E.CombinedScoreResult<='{0}' and E.CombinedScoreResult<>'{1}' ", SqlEscape(minScoreLevel), SqlEscape(minScoreLevel.Substring(0, 1)));
                    }
                    else
                    {
                        sql += string.Format(" and E.CombinedScoreResult<= '{0}+' ", SqlEscape(minScoreLevel));
                    }
                }
                sql += "order by E.SubjectOrderScore desc";
                DataTable dt = new DataTable();
                dt = DataExchangeBridge.FillDataTable(sql);
                dt.TableName = "PickUpQuery";
                return dt;
            
        }

        /// <summary>
        /// 获取批次审核不通过备注
        /// </summary>
        /// <param name="batchCode">批次代码</param>
        /// <param name="code">志愿批次代码</param>
        /// <returns></returns>
        public string GetAuditRecordComment(string batchCode, string code)
        {
            // Note the argument order: code fills the matriculate type and batchCode fills {1}.
            // Sorting by AuditTime descending puts the newest type-2 comment first.
            string sql = string.Format(
                "select [Desc] from AuditRecord  where HighSchoolMatriculateTypeCode = '{0}' " +
                " and BatchCode = '{1}' " +
                " and AuditRecordType = '2' " +
                " order by AuditTime desc",SqlEscape(code),SqlEscape(batchCode));
            // The as cast turns a DBNull or any other non-string result into null instead of
            // throwing.
            return DataExchangeBridge.ExecuteScalar(sql) as String;
        }
        /// <summary>
        /// 撤销录取
        /// </summary>
        /// <param name="archiveCode"></param>
        /// <returns></returns>
        public string RevocationPick(string archiveCode)
        {
            // Removes the WillPick rows of every will, in any batch, belonging to the students
            // with this archive code.
            string sql= string.Format("DELETE FROM dbo.WillPick WHERE StudentWillID IN( SELECT  StudentWillID FROM  dbo.HighSchoolStudentWill "+
                " WHERE StudentId IN(  SELECT StudentId FROM  dbo.HighSchoolStudent " +
               " WHERE ArchiveCode='{0}' ))",SqlEscape(archiveCode));
            int count= DataExchangeBridge.ExecuteSql(sql);
            // Builds the message from the affected row count. An unknown archive code or a student
            // with no picks deletes nothing and gets the failure message.
            if (count>0) return "取消录取成功！";else return "取消录取失败！";
        }
        /// <summary>
        /// 根据档案编号获取学生编号
        /// </summary>
        /// <returns></returns>
        public string getStudentIdByArchiveCode(string archiveCode)
        {
            string sql = string.Format("SELECT StudentId FROM  dbo.HighSchoolStudent WHERE ArchiveCode='{0}'", SqlEscape(archiveCode));
            // Unlike the as in GetAuditRecordComment, this direct cast throws if the value is not
            // a string, such as DBNull. When several students share the archive code, the first
            // row returned is used.
            return (String)DataExchangeBridge.ExecuteScalar(sql);
        }

        /// <summary>
        /// 录取情况列表查询
        /// </summary>
        /// <param name="zonecode">地区代码</param>
        /// <param name="schoolCode">志愿批次</param>
        /// <param name="batchCode">批次代码</param>
        /// <param name="archiveCode">档案编号</param>
        /// <param name="status">填报状态</param>
        /// <param name="minScoreLevel">分数线</param>
        /// <returns>录取情况</returns>
        public DataTable ExportAll(string zonecode, string schoolCode, string batchCode, string archiveCode, string status, string minScoreLevel)
        {
            // Reads the V_EducationRoster view instead of joining the student tables, and returns
            // every exam-summary column plus the matriculate type name. It keeps PickUpQuery's
            // one-row-per-picked-will shape.
            string sql = string.Format("select V.*,S.*,L.HighSchoolMatriculateTypeName from dbo.V_EducationRoster V"+
            " left join dbo.StudentExamResultSummary S on V.StudentId=S.StudentId "+
            " left join (select H.StudentId,H.BatchCode,W.*  from dbo.HighSchoolStudentWill H "+
            " inner join dbo.WillPick W on W.StudentWillID=H.StudentWillID) F on F.StudentId=V.StudentId "+ 
            " left join dbo.HighSchoolMatriculateType L on L.HighSchoolMatriculateTypeCode=F.HighSchoolMatriculateTypeCode" +
            " where 1=1 ");

            // Applies the same filters as PickUpQuery, but against the view's SignUpCode and
            // ArchiveCode and the S exam summary.
            if (status != "")
            {
                sql += string.Format(" and isnull(F.Status,0)='{0}' ", SqlEscape(status));
            }
            if (zonecode != "0")
            {
                sql += string.Format(" and V.SignUpCode like '{0}%' ", SqlEscape(zonecode));
            }
            if (schoolCode != "")
            {
                sql += string.Format(" and F.HighSchoolMatriculateTypeCode = '{0}' ", SqlEscape(schoolCode));
            }
            if (batchCode != "")
            {
                sql += string.Format(" and F.BatchCode = '{0}' ", SqlEscape(batchCode));
            }
            // An empty archive list yields no codes and skips the filter.
            string[] archiveCodes = archiveCode.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (archiveCodes.Length > 0)
            {
                sql += " and V.ArchiveCode in (";
                foreach (string code in archiveCodes)
                {
                    sql += string.Format("'{0}',", SqlEscape(code));
                }
                sql = sql.TrimEnd(',');
                sql += " )";
            }
            // Uses the same grade-limit rule as the other methods, here applied to S.
            if (minScoreLevel != "")
            {
                if (minScoreLevel.IndexOf("+") > -1)
                {
                    sql += string.Format(" and S.CombinedScoreResult<='{0}' and S.CombinedScoreResult<>'{1}' ", SqlEscape(minScoreLevel), SqlEscape(minScoreLevel.Substring(0, 1)));
                }
                else
                {
                    sql += string.Format(" and S.CombinedScoreResult<= '{0}+' ", SqlEscape(minScoreLevel));
                }
            }
            sql += "order by S.SubjectOrderScore desc";
            DataTable dt = new DataTable();
            dt = DataExchangeBridge.FillDataTable(sql);
            dt.TableName = "ExportAll";
            return dt;


        }

        /// <summary>
        /// 录取情况列表查询
        /// </summary>
        /// <param name="zonecode">地区代码</param>
        /// <param name="schoolCode">志愿批次</param>
        /// <param name="batchCode">批次代码</param>
        /// <param name="archiveCode">档案编号</param>
        /// <param name="status">填报状态</param>
        /// <param name="minScoreLevel">分数线</param>
        /// <returns>录取情况</returns>
        public DataTable ExportStudentInfoAndWillAndHistory(string zonecode, string schoolCode, string batchCode, string archiveCode, string status, string minScoreLevel)
        {
            // Also joins StudentWillContent, which multiplies rows: a student with two content
            // rows and one picked will appears twice.
            string sql = "select V.*,S.*,L.HighSchoolMatriculateTypeName,D.* from dbo.V_EducationRoster V" +
                " left join dbo.StudentExamResultSummary S on V.StudentId=S.StudentId " +
                " left join (select H.StudentId,H.BatchCode,W.*  from dbo.HighSchoolStudentWill H " +
                " inner join dbo.WillPick W on W.StudentWillID=H.StudentWillID) F on F.StudentId=V.StudentId " +
                " left join dbo.HighSchoolMatriculateType L on L.HighSchoolMatriculateTypeCode=F.HighSchoolMatriculateTypeCode " +
                " left join dbo.StudentWillContent D on D.StudentId=V.StudentId " +
                " where 1=1 ";
            if (status != "")
            {
                sql += string.Format(" and isnull(F.Status,0)='{0}' ", SqlEscape(status));
            }
            if (zonecode != "0")
            {
                sql += string.Format(" and V.SignUpCode like '{0}%' ", SqlEscape(zonecode));
            }
            if (schoolCode != "")
            {
                sql += string.Format(" and F.HighSchoolMatriculateTypeCode = '{0}' ", SqlEscape(schoolCode));
            }
            if (batchCode != "")
            {
                sql += string.Format(" and F.BatchCode = '{0}' ", SqlEscape(batchCode));
            }
            string[] archiveCodes = archiveCode.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (archiveCodes.Length > 0)
            {
                sql += " and V.ArchiveCode in (";
                foreach (string code in archiveCodes)
                {
                    sql += string.Format("'{0}',", SqlEscape(code));
                }
                sql = sql.TrimEnd(',');
                sql += " )";
            }
            if (minScoreLevel != "")
            {
                if (minScoreLevel.IndexOf("+") > -1)
                {
                    sql += string.Format(" and S.CombinedScoreResult<='{0}' and S.CombinedScoreResult<>'{1}' ", SqlEscape(minScoreLevel), SqlEscape(minScoreLevel.Substring(0, 1)));
                }
                else
                {
                    sql += string.Format(" and S.CombinedScoreResult<= '{0}+' ", SqlEscape(minScoreLevel));
                }
            }
            sql += "order by S.SubjectOrderScore desc";
            DataTable dt = new DataTable();
            dt = DataExchangeBridge.FillDataTable(sql);
            // Uses the same table name as ExportAll, so the two results cannot be told apart by
            // name.
            dt.TableName = "ExportAll";
            return dt;
        }

        /// <summary>
        /// 学生操作历史查询
        /// </summary>
        /// <param name="studentId">学生编号</param>
        /// <returns>操作历史</returns>
        public DataTable GetOperatorHistory(string studentId)
        {
            // Returns the student's log entries oldest first, because of the ascending sort on
            // OperateDataTime added below.
            string sql = string.Format("SELECT [OperateLog],[OperateDataTime] FROM [dbo].[OperationHistory]  WHERE [StudentId] ='{0}'",SqlEscape(studentId));
            sql += " ORDER BY [OperateDataTime] ASC";
            DataTable dt = new DataTable();
            dt = DataExchangeBridge.FillDataTable(sql);
            dt.TableName = "OperatorHistory";
            return dt;
        }
    }
}
