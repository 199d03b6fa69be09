using System;
using System.Data;
using System.Linq;
using DxbClient;
using HSExamBusiness.StudentAspirationManagement;
using HSExamModel.StudentAspirationModel;
using Xunit;

namespace HSExamBusiness.Tests
{
    /// <summary>
    /// Jobs 25-28: picking and auditing admissions (StudentWillPickHelper, WillHelper, PickWillHelper).
    /// </summary>
    public class AdmissionTests : TestDatabase
    {
        /// <summary>
        /// Schools 11 (county 2, type H1) and 12 (county 5, type H2); s1-s3 (A+, B, C+, best first) will H1 order 1 (wills 1-3), s3 also H2 order 2 (will 4).
        /// </summary>
        private static void Seed()
        {
            Sql("INSERT INTO C_SexType VALUES (1, '男'), (2, '女'); INSERT INTO C_StudentType VALUES (1, '应届'); INSERT INTO Batch VALUES ('01', '一批'); INSERT INTO MatriculateType VALUES (1, '统招')");
            Sql("INSERT INTO CityOrg (OrgId, ParentOrgId, OrgName, OrgType, Status, RegionId) VALUES (2, 1, '金城江区', 2, 1, 1), (11, 2, '一中', 3, 1, 1), (12, 5, '二中', 3, 1, 1)");
            Sql("INSERT INTO HighSchoolMatriculateType VALUES ('H1', 11, '一中统招', 1), ('H2', 12, '二中统招', 1); INSERT INTO HighSchoolMatriculateTypeBatch VALUES ('H1', '01'), ('H2', '01')");
            string[] grades = { "A+", "B", "C+" };
            for (int i = 1; i <= 3; i++)
            {
                Sql(string.Format("INSERT INTO Student (StudentId, StudentName, SexTypeCode) VALUES ('s{0}', '学生{0}', {1}); INSERT INTO HighSchoolStudent (StudentId, OrgId, SignUpCode, ArchiveCode, StudentTypeCode) VALUES ('s{0}', 11, '00073000{0}', 'a{0}', 1)", i, 1 + i % 2));
                Sql(string.Format("INSERT INTO StudentExamResultSummary (StudentId, CombinedScoreResult, SubjectOrderScore) VALUES ('s{0}', '{1}', {2}); INSERT INTO HighSchoolStudentWill (StudentId, BatchCode, HighSchoolMatriculateTypeCode, WillOrder) VALUES ('s{0}', '01', 'H1', 1)", i, grades[i - 1], 400 - 100 * i));
            }
            Sql("INSERT INTO HighSchoolStudentWill (StudentId, BatchCode, HighSchoolMatriculateTypeCode, WillOrder) VALUES ('s3', '01', 'H2', 2)");
        }

        /// <summary>
        /// Picks will:status pairs, e.g. "1:2,4:3", by account 7, type 1, pick P1.
        /// </summary>
        private static void Pick(string picks)
        {
            foreach (string pick in picks.Split(','))
            {
                string[] p = pick.Split(':');
                Sql(string.Format("INSERT INTO WillPick (StudentWillID, HighSchoolMatriculateTypeCode, Status, AccountId, WillPickTypeID, PickNo) VALUES ({0}, 'H{2}', {1}, 7, 1, 'P1')", p[0], p[1], p[0] == "4" ? 2 : 1));
            }
        }

        private static string Ids(DataTable table)
        {
            return string.Join(",", table.Rows.Cast<DataRow>().Select(r => r["StudentId"]));
        }

        private static object Scalar(string sql)
        {
            return DataExchangeBridge.ExecuteScalar(sql);
        }

        private static OperationHistory History(string studentId)
        {
            return new OperationHistory { StudentId = studentId, OperateLog = "录取", OperateDataTime = DateTime.Now, OperateKind = 1 };
        }

        [Fact]
        public void StudentsArePickedCountedAndRevoked()
        {
            Seed();
            StudentWillPickHelper helper = new StudentWillPickHelper();
            Assert.Equal("s1,s2,s3", Ids(helper.GetStudentWillPick("0", "H1", "01", "1", "", 0)));
            DataTable picks = new DataTable();
            DataTable history = new DataTable();
            foreach (string c in "StudentWillID,HighSchoolMatriculateTypeCode,Status,AccountId,WillPickTypeID,Memo".Split(','))
            {
                picks.Columns.Add(c);
            }
            foreach (string c in "StudentId,AccountId,OperateLog,OperateDataTime,OperateKind".Split(','))
            {
                history.Columns.Add(c);
            }
            for (int i = 1; i <= 2; i++)
            {
                picks.Rows.Add(i, "H1", 1, 7, 1, "");
                history.Rows.Add("s" + i, 7, "挑选", DateTime.Now, 1);
            }
            Assert.True(helper.InsertWillPick(picks, history));

            Assert.Equal("s1,s2", Ids(helper.GetStudentWillPick("0", "H1", "01", "1", "B", 1)));
            Assert.Equal("s3", Ids(helper.GetStudentWillPick("0007", "H1", "01", "1", "", 0)));
            Assert.Equal("s2,s1", Ids(helper.GetStudentWillPick("H1", "1")));
            Assert.Equal("A+", Single(helper.GetStudentResultByStudentId("s1"))["CombinedScoreResult"]);
            Assert.False(helper.UpdateWillPickStatus("1 or 1=1", "3", History("s1")));
            Assert.True(helper.UpdateWillPickStatus("1", "3", History("s1")));
            DataRow counts = Single(helper.SearchtudentWillNumber("H1"));
            Assert.Equal(2, Convert.ToInt32(counts["CountStudentWill"]));
            Assert.Equal(1, Convert.ToInt32(counts["CountStudentMatriculate"]));
            DataRow admit = helper.GetAdmitCount().Rows[0];
            Assert.Equal("一中统招", admit["HighSchoolMatriculateTypeName"]);
            Assert.Equal(1, Convert.ToInt32(admit["status1"]));
            Assert.Equal(1, Convert.ToInt32(admit["status3"]));
            Assert.True(helper.UpdateWillPick("1", History("s1")));
            Assert.Equal(4, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM OperationHistory")));

            Assert.False(helper.RevocationWillPick("1) or (1=1"));
            Assert.True(helper.RevocationWillPick("1, 2"));
            Assert.Equal(0, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM WillPick")));
            Assert.Equal(4, helper.GetStudentAspiration("11", "", "").Rows.Count);
            Assert.Equal("s3,s3", Ids(helper.GetStudentAspiration("", "", "a3")));
        }

        [Fact]
        public void PicksAreAuditedForCitySchoolAndCountyUsers()
        {
            Seed();
            Pick("1:2,2:3,3:4,4:3");
            StudentWillPickHelper helper = new StudentWillPickHelper();
            helper.AddAuditRecord(new AuditRecord { BatchCode = "01", AccountId = 7, AuditStatus = 1, Desc = "同意'", AuditTime = DateTime.Now, AuditRecordType = 1 });
            Assert.Equal("同意'", Scalar("SELECT [Desc] FROM AuditRecord"));

            Assert.Equal("s1,s2,s3,s3", Ids(helper.GetAuditRecord("0", "", "0", "6")));
            Assert.Equal("s2", Ids(helper.GetAuditRecord("0", "H1", "01", "3")));
            Assert.Empty(helper.GetAuditRecord("0", "", "0", "3'").Rows);

            Assert.Equal("s1,s2", Ids(helper.GetSchoolAuditRecord("0", "", "0", "", 2, 1, "")));
            Assert.Equal("s3", Ids(helper.GetSchoolAuditRecord("0", "", "0", "3", 12, 3, "1")));
            Assert.Equal("s1,s2", Ids(helper.Export("0", "", "0", "", 2, 1, "")));
            Assert.Equal("二中统招", Single(helper.Export("0007", "H2", "01", "3", 12, 3, "1"))["HighSchoolMatriculateTypeName"]);
        }
    

        [Fact]
        public void WillHelperListsPicksByScoreLevelAndStatus()
        {
            Seed();
            WillHelper helper = new WillHelper();
            Assert.Equal("s1,s2,s3", Ids(helper.GetStudentWillPick("0", "H1", "01", "1", "", "1")));
            Assert.Equal("s1,s2", Ids(helper.GetStudentWillPick("0007", "H1", "01", "1", "B", "1")));
            Assert.Equal("s1", Ids(helper.GetStudentWillPick("0", "", "01", "1", "B+", "1")));
            Assert.Equal("s2,s3", Ids(helper.GetSpecifyStudentWillPick("0", "H2", "a2,a3")));
            Assert.Equal(5, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM HighSchoolStudentWill")));
            Assert.True(helper.Save("INSERT INTO WillPick (StudentWillID, HighSchoolMatriculateTypeCode, Status) VALUES (1, 'H1', 1)"));
            Assert.False(helper.Save("INSERT INTO WillPick (StudentWillID) VALUES (1)"));
            Assert.Equal("s2,s3", Ids(helper.GetStudentWillPick("0", "H1", "01", "1", "", "1")));
            Assert.Equal("s1,s2,s3", Ids(helper.GetStudentWillPickAudit("0", "H1", "01", "1", "", "1")));
            Assert.Equal("s1", Ids(helper.GetStudentWillPickAudit("0", "H1", "01", "1", "B+", "2")));
            Assert.Equal("取消录取成功！", helper.RevocationPick("a1"));
            Assert.Equal("取消录取失败！", helper.RevocationPick("a1"));
            Assert.Equal("s3", helper.getStudentIdByArchiveCode("a3"));
        }

        [Fact]
        public void WillHelperDesignatesAuditsAndExports()
        {
            Seed();
            Pick("1:2,2:3");
            Sql("INSERT INTO MinScore VALUES ('H1', '01', 1, 580); INSERT INTO StudentWillContent VALUES ('s1')");
            Sql("INSERT INTO AuditRecord (BatchCode, HighSchoolMatriculateTypeCode, WillOrder, AuditStatus, [Desc], AuditTime, AuditRecordType) VALUES ('01', 'H1', 1, 0, '退回', '2026-07-01', 1), ('01', 'H1', 1, 1, '通过', '2026-07-02', 1), ('01', 'H1', 1, 0, '旧', '2026-07-01', 2), ('01', 'H1', 1, 0, '分数线不对', '2026-07-03', 2)");
            WillHelper helper = new WillHelper();
            Assert.Equal("s1,s2", Ids(helper.GetStudentWillPick("0", "H1", "01", "1")));
            Assert.Equal(580m, Convert.ToDecimal(Single(helper.GetAuditList("2"))["MinScore"]));
            DataRow h1 = helper.GetPickUpList().Select("HighSchoolMatriculateTypeCode = 'H1'")[0];
            Assert.Equal(3, Convert.ToInt32(h1["Total"]));
            Assert.Equal("审核通过", h1["AuditStatus"]);
            Assert.Equal("分数线不对", helper.GetAuditRecordComment("01", "H1"));
            Assert.Equal("s2", Ids(helper.PickUpQuery("0", "H1", "01", "a1,a2", "3", "B")));
            Assert.Equal(2, helper.ExportAll("0007", "H1", "", "", "", "B").Rows.Count);
            Assert.Single(helper.ExportStudentInfoAndWillAndHistory("0", "", "01", "a1", "2", "").Rows);

        }
    }
}
