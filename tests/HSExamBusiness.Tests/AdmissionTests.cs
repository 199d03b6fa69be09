/*
 * Runs admission scenarios against the test database using the inherited Sql and Single helpers.
 * Each test seeds two schools, three students and four wills through Seed, optionally adds
 * WillPick rows through Pick or PickThree, then calls StudentWillPickHelper, WillHelper or
 * PickWillHelper and checks what comes back. Results are compared as student ids in row order
 * (Ids), as row counts (Count), or as full header-and-cell dumps (Dump), so the order and shape of
 * returned tables matter as much as their contents.
 */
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
    /// Picking and auditing admissions (StudentWillPickHelper, WillHelper, PickWillHelper).
    /// </summary>
    public class AdmissionTests : TestDatabase
    {
        /// <summary>
        /// Schools 11 (county 2, type H1) and 12 (county 5, type H2); s1-s3 (A+, B, C+, best first) will H1 order 1 (wills 1-3), s3 also H2 order 2 (will 4).
        /// </summary>
        private static void Seed()
        {
            Sql("INSERT INTO C_SexType VALUES (1, 'M'), (2, 'F'); INSERT INTO C_StudentType VALUES (1, 'N'); INSERT INTO Batch VALUES ('01', 'B1'); INSERT INTO MatriculateType VALUES (1, 'T')");
            Sql("INSERT INTO CityOrg (OrgId, ParentOrgId, OrgName, OrgType, Status, RegionId) VALUES (2, 1, 'C2', 2, 1, 1), (11, 2, 'S11', 3, 1, 1), (12, 5, 'S12', 3, 1, 1)");
            Sql("INSERT INTO HighSchoolMatriculateType VALUES ('H1', 11, 'T1', 1), ('H2', 12, 'T2', 1); INSERT INTO HighSchoolMatriculateTypeBatch VALUES ('H1', '01'), ('H2', '01')");
            Sql("INSERT INTO Student (StudentId, StudentName, SexTypeCode) VALUES ('s1', 'N1', 2), ('s2', 'N2', 1), ('s3', 'N3', 2)");
            // Builds each student's codes from the last character of its id: s1 gets sign-up code
            // 000730001 and archive code a1, which is why later calls select students by "a1",
            // "a2" or "a3".
            Sql("INSERT INTO HighSchoolStudent (StudentId, OrgId, SignUpCode, ArchiveCode, StudentTypeCode) SELECT StudentId, 11, '00073000' + RIGHT(StudentId, 1), 'a' + RIGHT(StudentId, 1), 1 FROM Student");
            Sql("INSERT INTO StudentExamResultSummary (StudentId, CombinedScoreResult, SubjectOrderScore) VALUES ('s1', 'A+', 300), ('s2', 'B', 200), ('s3', 'C+', 100)");
            Sql("INSERT INTO HighSchoolStudentWill (StudentId, BatchCode, HighSchoolMatriculateTypeCode, WillOrder) VALUES ('s1', '01', 'H1', 1), ('s2', '01', 'H1', 1), ('s3', '01', 'H1', 1), ('s3', '01', 'H2', 2)");
        }

        /// <summary>
        /// Picks "will:status,...", by account 7, type 1, pick P1.
        /// </summary>
        private static void Pick(string picks)
        {
            // Each item is will:status; the type code is H2 for will 4 and H1 for every other
            // will, matching the seeded wills. For example "4:3" inserts (4, 'H2', 3, 7, 1, 'P1')
            // and "1:2" inserts (1, 'H1', 2, 7, 1, 'P1').
            foreach (string pick in picks.Split(','))
            {
                string[] p = pick.Split(':');
                Sql(string.Format("INSERT INTO WillPick (StudentWillID, HighSchoolMatriculateTypeCode, Status, AccountId, WillPickTypeID, PickNo) VALUES ({0}, 'H{2}', {1}, 7, 1, 'P1')", p[0], p[1], p[0] == "4" ? 2 : 1));
            }
        }

        private static string Ids(DataTable table)
        {
            // Joins the StudentId values in row order, so each assertion also checks the order in
            // which the helper returns rows; a table without a StudentId column throws here.
            return string.Join(",", table.Rows.Cast<DataRow>().Select(r => r["StudentId"]));
        }

        private static int Count(string table)
        {
            // The table name is spliced straight into the SQL, so callers pass only fixed table
            // names.
            return Convert.ToInt32(DataExchangeBridge.ExecuteScalar("SELECT COUNT(*) FROM " + table));
        }

        private static DataTable Table(string columns)
        {
            // Columns added by name alone are string columns, so the ints and dates later added to
            // these tables are stored as text before the helper receives them.
            DataTable table = new DataTable();
            foreach (string c in columns.Split(','))
            {
                table.Columns.Add(c);
            }
            return table;
        }

        private static OperationHistory History(string studentId)
        {
            // Every entry shares the log "x", kind 1 and the current time, so entries differ only
            // by student id.
            return new OperationHistory { StudentId = studentId, OperateLog = "x", OperateDataTime = DateTime.Now, OperateKind = 1 };
        }

        [Fact]
        public void StudentsArePickedCountedAndRevoked()
        {
            Seed();
            StudentWillPickHelper helper = new StudentWillPickHelper();
            DataTable picks = Table("StudentWillID,HighSchoolMatriculateTypeCode,Status,AccountId,WillPickTypeID,Memo");
            DataTable history = Table("StudentId,AccountId,OperateLog,OperateDataTime,OperateKind");
            // Picks wills 1 and 2 (s1 and s2) on H1 with one history row per student, which leaves
            // s3 as the only unpicked H1 student for the next query.
            for (int i = 1; i <= 2; i++)
            {
                picks.Rows.Add(i, "H1", 1, 7, 1, "");
                history.Rows.Add("s" + i, 7, "x", DateTime.Now, 1);
            }
            Assert.True(helper.InsertWillPick(picks, history));
            Assert.Equal("s3", Ids(helper.GetStudentWillPick("0007", "H1", "01", "1", "", 0)));
            // A non-numeric status "3a" is expected to be refused with false and nothing written,
            // while status 3 is accepted.
            Assert.False(helper.UpdateWillPickStatus("1", "3a", History("s1")));
            Assert.True(helper.UpdateWillPickStatus("1", "3", History("s1")));
            Assert.Equal("s2", Ids(helper.GetStudentWillPick("0", "H1", "01", "1", "B", 1)));
            Assert.Equal("s2,s1", Ids(helper.GetStudentWillPick("H1", "1")));
            Assert.Equal("A+", Single(helper.GetStudentResultByStudentId("s1"))["CombinedScoreResult"]);
            Assert.Equal("2,0,1,0,0", string.Join(",", Single(helper.SearchtudentWillNumber("H1")).ItemArray));
            Assert.Equal(1, Convert.ToInt32(helper.GetAdmitCount().Select("HighSchoolMatriculateTypeCode = 'H1'")[0]["status3"]));
            Assert.True(helper.UpdateWillPick("1", History("s1")));
            Assert.Equal("s1,s2", Ids(helper.GetStudentWillPick("0", "H1", "01", "1", "B", 1)));
            // Four history rows add up only as two from InsertWillPick plus one each from the
            // accepted status change and UpdateWillPick, so the refused "3a" call is expected to
            // write none.
            Assert.Equal(4, Count("OperationHistory"));
            // The id list must be comma-separated: "1;2" is expected to fail, and "1, 2", with a
            // space, to succeed and leave no WillPick rows.
            Assert.False(helper.RevocationWillPick("1;2"));
            Assert.True(helper.RevocationWillPick("1, 2"));
            Assert.Equal(0, Count("WillPick"));
            // s3 appears twice because it holds one will for each of its two types and both are
            // returned.
            Assert.Equal("s3,s3", Ids(helper.GetStudentAspiration("11", "", "a3")));
        }

        [Fact]
        public void PicksAreAuditedForCitySchoolAndCountyUsers()
        {
            Seed();
            // Gives wills 1 to 4 statuses 2, 3, 4 and 3; by Pick's rule will 4, s3's second will,
            // goes under H2.
            Pick("1:2,2:3,3:4,4:3");
            StudentWillPickHelper helper = new StudentWillPickHelper();
            // The description ends in a single quote; reading it back unchanged shows the text is
            // stored with the quote intact.
            helper.AddAuditRecord(new AuditRecord { BatchCode = "01", AccountId = 7, AuditStatus = 1, Desc = "同意'", AuditTime = DateTime.Now, AuditRecordType = 1 });
            Assert.Equal("同意'", DataExchangeBridge.ExecuteScalar("SELECT [Desc] FROM AuditRecord"));

            Assert.Equal("s1,s2,s3,s3", Ids(helper.GetAuditRecord("0", "", "0", "6")));
            Assert.Equal("s2", Ids(helper.GetAuditRecord("0", "H1", "01", "3")));
            // A quote inside the status filter is expected to give an empty table, not an
            // exception.
            Assert.Empty(helper.GetAuditRecord("0", "", "0", "3'").Rows);

            Assert.Equal("s1,s2", Ids(helper.GetSchoolAuditRecord("0", "", "0", "", 2, 1, "")));
            Assert.Equal("s3", Ids(helper.GetSchoolAuditRecord("0", "", "0", "3", 12, 3, "1")));
            Assert.Equal("s1,s2", Ids(helper.Export("0", "", "0", "", 2, 1, "")));
            Assert.Equal("s3", Ids(helper.Export("0007", "H2", "01", "3", 12, 3, "1")));
            Assert.Equal("s3", Ids(helper.GetSchoolAuditRecord("0", "", "0", "4", 11, 3, "")));
            Assert.Equal("s3", Ids(helper.Export("0", "", "0", "4", 11, 3, "")));
        }

        [Fact]
        public void WillHelperListsPicksByScoreLevelAndStatus()
        {
            Seed();
            WillHelper helper = new WillHelper();
            Assert.Equal("s1,s2", Ids(helper.GetStudentWillPick("0007", "H1", "01", "1", "B", "1")));
            Assert.Equal("s1", Ids(helper.GetStudentWillPick("0", "", "01", "1", "B+", "1")));
            Assert.Equal("s2,s3", Ids(helper.GetSpecifyStudentWillPick("0", "H2", "a2,a3")));
            Assert.Equal(5, Count("HighSchoolStudentWill"));
            // Save is expected to return true for a statement that runs and false for the insert
            // that leaves out the type code and status.
            Assert.True(helper.Save("INSERT INTO WillPick (StudentWillID, HighSchoolMatriculateTypeCode, Status) VALUES (1, 'H1', 1)"));
            Assert.False(helper.Save("INSERT INTO WillPick (StudentWillID) VALUES (1)"));
            // With will 1 now carrying a pick row from Save, s1 drops out of the pick list, while
            // the audit query still lists all three students.
            Assert.Equal("s2,s3", Ids(helper.GetStudentWillPick("0", "H1", "01", "1", "", "1")));
            Assert.Equal("s1,s2,s3", Ids(helper.GetStudentWillPickAudit("0", "H1", "01", "1", "", "1")));
            Assert.Equal("s1", Ids(helper.GetStudentWillPickAudit("0", "H1", "01", "1", "B+", "2")));
            // Revoking by archive code a1 is expected to succeed once and then report failure on
            // the repeat.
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
            // Among the type-2 records the latest one carries 分数低, which GetAuditRecordComment
            // should return, and the latest type-1 record has status 1 and text b, which
            // GetPickUpList reports.
            Sql("INSERT INTO AuditRecord (BatchCode, HighSchoolMatriculateTypeCode, WillOrder, AuditStatus, [Desc], AuditTime, AuditRecordType) VALUES ('01', 'H1', 1, 0, 'a', '2026-07-01', 1), ('01', 'H1', 1, 1, 'b', '2026-07-02', 1), ('01', 'H1', 1, 0, 'c', '2026-07-01', 2), ('01', 'H1', 1, 0, '分数低', '2026-07-03', 2)");
            WillHelper helper = new WillHelper();
            Assert.Equal("s1,s2", Ids(helper.GetStudentWillPick("0", "H1", "01", "1")));
            Assert.Equal(580m, Convert.ToDecimal(Single(helper.GetAuditList("2"))["MinScore"]));
            Assert.Equal("H1,T1,01,B1,1,3,0,0,审核通过,b", string.Join(",", helper.GetPickUpList().Select("HighSchoolMatriculateTypeCode = 'H1'")[0].ItemArray));
            Assert.Equal("分数低", helper.GetAuditRecordComment("01", "H1"));
            Assert.Equal("s2", Ids(helper.PickUpQuery("0", "H1", "01", "a1,a2", "3", "B")));
            Assert.Equal(2, helper.ExportAll("0007", "H1", "", "", "", "B").Rows.Count);
            Assert.Single(helper.ExportStudentInfoAndWillAndHistory("0", "", "01", "a1", "2", "").Rows);

            // s2 is admitted on another batch and order; the newest comment is empty.
            Sql("INSERT INTO HighSchoolStudentWill (StudentId, BatchCode, HighSchoolMatriculateTypeCode, WillOrder) VALUES ('s2', '02', 'H2', 2); INSERT INTO WillPick (StudentWillID, HighSchoolMatriculateTypeCode, Status) VALUES (5, 'H2', 3)");
            // The new will is the fifth will row, so the status-3 pick on will 5 belongs to s2,
            // which then drops out of the H1 list and leaves only s1.
            Assert.Equal("s1", Ids(helper.GetStudentWillPick("0", "H1", "01", "1")));
            Sql("INSERT INTO AuditRecord (BatchCode, HighSchoolMatriculateTypeCode, WillOrder, AuditStatus, [Desc], AuditTime, AuditRecordType) VALUES ('01', 'H1', 1, 0, NULL, '2026-07-04', 2)");
            Assert.Null(helper.GetAuditRecordComment("01", "H1"));
        }

        [Fact]
        public void LuquGetStudentWillAnswersAsWillHelperForUnpickedStudents()
        {
            Seed();
            // Will 1 (s1) gets a pick row, so only s2 and s3 remain candidates, and level B
            // narrows them to s2.
            Pick("1:1");
            WillHelper will = new WillHelper();
            foreach (string level in new[] { "C+", "B" })
            {
                DataTable luqu = new PickWillHelper().GetStudentWillPick("0007", "H1", "01", "1", level);
                Assert.Equal(level == "B" ? "s2" : "s2,s3", Ids(luqu));
                // The two WillHelper overloads must match PickWillHelper column for column and
                // cell for cell, since Dump includes the header and every value.
                Assert.Equal(Dump(will.GetStudentWillPick("0007", "H1", "01", "1", level, "1")), Dump(luqu));
                Assert.Equal(Dump(luqu), Dump(will.GetStudentWillPick("0007", "H1", "01", "1", level)));
            }
        }

        private static string Dump(DataTable t)
        {
            // Yields the column names followed by one ;-prefixed, comma-joined segment per row,
            // such as "A,B;1,2;3,4" for two rows of two columns.
            return string.Join(",", t.Columns.Cast<DataColumn>().Select(c => c.ColumnName)) + string.Concat(t.Rows.Cast<DataRow>().Select(r => ";" + string.Join(",", r.ItemArray)));
        }

        /// <summary>
        /// Pick P1 (account 7, type 1): s1 pending audit, s2 answered; pick P2 (account 8, type 2): s3 revoked.
        /// </summary>
        private static PickWillHelper PickThree()
        {
            Seed();
            Pick("1:2,2:5,4:4");
            // Moves will 4's pick to pick number P2, type 2 and account 8, so queries on P1 or
            // account 7 see only s1 and s2.
            Sql("UPDATE WillPick SET PickNo = 'P2', WillPickTypeID = 2, AccountId = 8 WHERE StudentWillID = 4");
            return new PickWillHelper();
        }

        [Fact]
        public void LuquPickListsFollowPickNoTypeAndAccount()
        {
            PickWillHelper helper = PickThree();
            Assert.Equal("s1,s2,s3", Ids(helper.GetPickUpList()));
            Assert.Equal("s1,s2", Ids(helper.GetMyPickList(7, 1)));
            // Account 8 with type 1 matches nothing because that account's only pick was moved to
            // type 2.
            Assert.Empty(helper.GetMyPickList(8, 1).Rows);
            Assert.Equal("s1,s2", Ids(helper.GetWillListByPickNo("P1")));
            Assert.Equal("s1", Ids(helper.GetAuditListByTypeId(1, "H1")));
            Assert.Equal("s2", Ids(helper.GetAuditWillListByPickNo("P1", 5)));
            // P2 has an operator for type 2 but none for type 1, because PickThree set its type to
            // 2.
            Assert.Equal(1, helper.IsHaveOperator("P2", 2));
            Assert.Equal(0, helper.IsHaveOperator("P2", 1));
            Assert.Equal("s1,s2", Ids(helper.GetSchoolExport("H1", "P1", 0)));
            Assert.Equal("s2", Ids(helper.GetSchoolExport("H1", "", 1)));
        }

        [Fact]
        public void LuquSearchesAndCountsPicks()
        {
            PickWillHelper helper = PickThree();
            // Save is expected to return true for the Memo update and false for the update that
            // sets Remark.
            Assert.True(helper.Save("UPDATE WillPick SET Memo = 'ok' WHERE StudentWillID = 4"));
            Assert.False(helper.Save("UPDATE WillPick SET Remark = 1"));
            Assert.Equal("s1,s2,s3", Ids(helper.Search("0", "", "H1", "", "", "")));
            Assert.Equal("s1", Ids(helper.Search("0007", "H1", "", "", "", "B+")));
            Assert.Equal("s3", Ids(helper.ExportAll("0", "H2", "H2", "a3", "4", "C")));
            // Reads back the Memo that Save wrote on will 4's pick.
            Assert.Equal("ok", Single(helper.GetRevocationPickWill("", "N"))["Memo"]);
            Assert.Empty(helper.GetRevocationPickWill("a1", "").Rows);
            // s3's will 3 has no pick and its will 4 has status 4, so the statuses are expected as
            // 0 and 4 in will order.
            Assert.Equal("0,4", string.Join(",", helper.GetStudentFillWill("s3").Rows.Cast<DataRow>().Select(r => r["Status"])));
            Assert.Equal("s1,s3", Ids(helper.GetSpecifyStudentWillPick("H1", "a1,a3")));

            Assert.Equal("11,H1,T1,2,1", string.Join(",", helper.StasticSchoolPick("").Rows[0].ItemArray));
            Assert.Equal(3, helper.Stastic().Rows.Count);
        }
    }
}
