/*
 * Exercises SchoolAspirationHelper, ReverseControlHelper, OperationHistoryHelper and WillHelper
 * against rows seeded by the constructor: school admission plans and their batches, students'
 * wills, will status queries and counts, batch deadlines, and operation history. Each test builds
 * its inputs with the local builders Plan and Wills. It sends them through a helper and reads
 * results back with Column, which compares one column as strings. Expected values follow from the
 * seed: counties 2 and 3, school 11 under county 2, school 21 under county 3, students s1 and s2
 * at school 11 and s3 at school 21.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using HSExamBusiness.StudentAspirationManagement;
using HSExamModel.StudentAspirationModel;
using Xunit;

namespace HSExamBusiness.Tests
{
    /// <summary>
    /// School admission plans, students' wills, will status, deadlines, operation history.
    /// </summary>
    public class AspirationTests : TestDatabase
    {
        /// <summary>
        /// xUnit creates a new instance of the class for every test, so each test gets its own
        /// helper and reruns the constructor's inserts.
        /// </summary>
        private readonly SchoolAspirationHelper _helper = new SchoolAspirationHelper();

        public AspirationTests()
        {
            // Org 1 is only referenced as a parent and is never inserted. County-level queries
            // with org 2 or 3 reach students through the school's ParentOrgId.
            Sql("INSERT INTO CityOrg (OrgId, ParentOrgId, OrgName, OrgType, Status, RegionId) VALUES (2, 1, '金城江', 2, 1, 1), (3, 1, '宜州', 2, 1, 1), (11, 2, '一中', 3, 1, 1), (21, 3, '宜州中学', 3, 1, 1)");
            // School 12 has a School row but no CityOrg row. It still shows in the school listing
            // and the per-school plan summary.
            Sql("INSERT INTO School (OrgId, InnerSchoolCode, SchoolName) VALUES (11, 7, '一中'), (12, 8, '二中'), (21, 9, '宜州中学')");
            Sql("INSERT INTO SchoolScholingLength (OrgId, SchoolingLengthCode) VALUES (11, 3), (12, 3), (21, 3)");
            Sql("INSERT INTO MatriculateType (MatriculateTypeID, MatriculateTypeName) VALUES (1, '统招生'), (2, '择校生')");
            Sql("INSERT INTO Batch (BatchCode, BatchName) VALUES ('1', '第一批'), ('2', '第二批')");
            // Class 1 holds s1 and s3 and class 2 holds s2, as set by the Student rows below.
            Sql("INSERT INTO Class (ClassId, GradeId, ClassName) VALUES (1, 1, '一班'), (2, 1, '二班')");
            Sql("INSERT INTO HighSchoolStudent (StudentId, OrgId, SignUpCode, ArchiveCode, GraduateSchoolName) VALUES ('s1', 11, '100000001', '200000001', '初中'), ('s2', 11, '100000002', '200000002', '初中'), ('s3', 21, '100000003', '200000003', '初中')");
            Sql("INSERT INTO Student (StudentId, ClassId, StudentName) VALUES ('s1', 1, '张三'), ('s2', 2, '李四'), ('s3', 1, '王五')");
        }

        /// <summary>
        /// Builds one plan with a MatriculateType carrying one Batch per batch code. The name is a
        /// fixed prefix plus the code, so listings expect "[code] " followed by that prefix and the
        /// code again.
        /// </summary>
        private static HighSchoolMatriculateType Plan(string code, int orgId, int typeId, params string[] batches)
        {
            MatriculateType type = new MatriculateType { MatriculateTypeID = typeId };
            type.Batchs.AddRange(batches.Select(b => new Batch { BatchCode = b }));
            return new HighSchoolMatriculateType { HighSchoolMatriculateTypeCode = code, OrgId = orgId, HighSchoolMatriculateTypeName = "方案" + code, MatriculateType = type };
        }

        private static string[] Column(DataTable table, string column)
        {
            // Convert.ToString turns numeric cells into strings and DBNull into an empty string.
            // Assertions can therefore compare every column as a string array in the table's row
            // order.
            return table.Rows.Cast<DataRow>().Select(r => Convert.ToString(r[column])).ToArray();
        }

        /// <summary>
        /// Takes its variadic arguments in pairs of batch code and plan code. Wills("s1", "1",
        /// "1001") gives one row for batch 1 and plan 1001, and Wills("s2") gives a table with
        /// columns but no rows.
        /// </summary>
        private static DataTable Wills(string studentId, params string[] batchAndCode)
        {
            DataTable table = new DataTable();
            foreach (string c in new[] { "StudentId", "BatchCode", "HighSchoolMatriculateTypeCode", "WillOrder", "FillTime", "FillUserID" })
            {
                table.Columns.Add(c);
            }
            for (int i = 0; i < batchAndCode.Length; i += 2)
            {
                // Every row gets will order 1, the same fill time and fill user 38, so only batch
                // and plan code differ between rows.
                table.Rows.Add(studentId, batchAndCode[i], batchAndCode[i + 1], 1, new DateTime(2026, 6, 20), 38);
            }
            return table;
        }

        [Fact]
        public void SchoolPlansAreSavedWithBatchesAndListed()
        {
            // Three new plans return 0. Sending 1001 again under school 21 and type 2 returns 1,
            // and school 11 still lists batches 1, 2 and 2 afterwards, so the earlier 1001 rows
            // are kept.
            Assert.Equal(0, _helper.UpdateStudentAspiration(new List<HighSchoolMatriculateType> { Plan("1001", 11, 1, "1", "2"), Plan("1002", 11, 2, "2"), Plan("2101", 21, 1, "1") }));
            Assert.Equal(1, _helper.UpdateStudentAspiration(new List<HighSchoolMatriculateType> { Plan("1001", 21, 2, "1") }));

            // Sorted before comparing because the query's row order is not asserted. Plan 1001
            // contributes batches 1 and 2 and plan 1002 contributes batch 2.
            Assert.Equal(new[] { "1", "2", "2" }, Column(_helper.GetSchoolAspirationInfoByOrgId(11), "BatchCode").OrderBy(b => b));
            Assert.Equal(new[] { "第一批", "第二批" }, Column(_helper.GetAllBatch(), "BatchName"));
            // School names come back as "[InnerSchoolCode] name", including school 12, which has
            // no org row.
            Assert.Equal(new[] { "[7] 一中", "[8] 二中", "[9] 宜州中学" }, Column(_helper.GetAllHightSchool(), "SchoolName"));
            Assert.Equal(new[] { "[1001] 方案1001", "[1002] 方案1002", "[2101] 方案2101" }, Column(_helper.GetAllAspirationInfo(), "HighSchoolMatriculateTypeName"));
            Assert.Equal(new[] { "1001", "1002" }, Column(_helper.GetHighSchoolMatriculateByBatch("2"), "HighSchoolMatriculateTypeCode"));
            Assert.Equal("择校生", Single(_helper.GetMatriculateTypeByCode("1002"))["MatriculateTypeName"]);
            // One row per school. A school's plans are joined with a one-character type
            // abbreviation and exact spacing, and school 12 has no plans, so it gets the not-set
            // text.
            Assert.Equal(new[] { " 1001 (统)   1002 (择) ", "未设置", " 2101 (统) " }, Column(_helper.GetAllHighSchoolMatriculate(), "HighSchoolMatriculateTypeCodes"));
        }

        [Fact]
        public void SavingAPlanAgainReplacesItAndDeleteRemovesItsBatches()
        {
            _helper.UpdateStudentAspiration(new List<HighSchoolMatriculateType> { Plan("1001", 11, 1, "1", "2"), Plan("1002", 11, 2, "2") });

            // Re-sending 1002, which exists, returns 1. Batch 2 still lists 1002 below, while
            // batch 1 stays empty.
            Assert.Equal(1, _helper.UpdateStudentAspiration(new List<HighSchoolMatriculateType> { Plan("1002", 11, 1, "1") }));
            Assert.Equal(0, _helper.UpdateStudentAspiration(new List<HighSchoolMatriculateType> { Plan("1001", 11, 1, "1") }));
            Assert.Equal(new[] { "1002" }, Column(_helper.GetHighSchoolMatriculateByBatch("2"), "HighSchoolMatriculateTypeCode"));
            // A plan code not yet saved returns 0. Afterwards the full plan list holds 1002 and
            // 1003 only, so 1001 is no longer listed.
            Assert.Equal(0, _helper.UpdateStudentAspiration(new List<HighSchoolMatriculateType> { Plan("1003", 11, 1, "2") }));
            Assert.Equal(new[] { "1002", "1003" }, Column(_helper.GetAllAspirationInfo(), "HighSchoolMatriculateTypeCode"));
            Assert.Empty(_helper.GetHighSchoolMatriculateByBatch("1").Rows);

            // Deletion takes the org id and the plan code as strings. Sending 1003 with org 21,
            // which does not own it, returns 0 and 1003 stays listed under batch 2.
            Assert.Equal(1, _helper.DeleteHighSchoolMatriculateTypeById("11", "1002"));
            Assert.Equal(0, _helper.DeleteHighSchoolMatriculateTypeById("21", "1003"));
            Assert.Equal("1003", Single(_helper.GetHighSchoolMatriculateByBatch("2"))["HighSchoolMatriculateTypeCode"]);
        }

        [Fact]
        public void WillsAreReplacedAndListedByState()
        {
            // Every save returns 1. The third call passes an empty table for s2 and leaves s2 with
            // no wills, so a save replaces the student's wills rather than appending.
            Assert.Equal(1, _helper.AddHighSchoolStudentWill(Wills("s1", "1", "1001", "2", "2101"), "s1"));
            Assert.Equal(1, _helper.AddHighSchoolStudentWill(Wills("s2", "1", "1001"), "s2"));
            Assert.Equal(1, _helper.AddHighSchoolStudentWill(Wills("s2"), "s2"));

            Assert.Equal(new[] { "1001", "2101" }, Column(_helper.GetHighSchoolStudentWillByStudentId("s1"), "HighSchoolMatriculateTypeCode"));
            Assert.Empty(_helper.GetHighSchoolStudentWillByStudentId("s2").Rows);
            // With org 11 and last argument 2, both of its students come back, one marked filled
            // and one not filled.
            Assert.Equal(new[] { "已填报", "未填报" }, Column(_helper.GetStudentHighSchoolStudentWillList(11, "", "", "", "", 2), "WillInfo"));
            // County 2 covers school 11. With these filters only s2, the student left without
            // wills, matches.
            Assert.Equal(new[] { "s2" }, Column(_helper.GetStudentHighSchoolStudentWillList(2, "", "", "", "1", 1), "StudentId"));
            // The name fragment in the fourth argument matches only s1 among the seeded names,
            // across all orgs (0).
            Assert.Equal(new[] { "s1" }, Column(_helper.GetStudentHighSchoolStudentWillList(0, "1", "", "张", "2", 2), "StudentId"));
        }

        [Fact]
        public void VocationalWillsAreSavedAndListed()
        {
            // Vocational wills are keyed by archive code and school name rather than by plan code.
            // Sort gives the order in which they are listed.
            DataTable wills = new DataTable();
            foreach (string c in new[] { "ArchiveCode", "StudentName", "GraduateSchoolName", "SchoolName", "Sort" })
            {
                wills.Columns.Add(c);
            }
            wills.Rows.Add("200000002", "李四", "初中", "职校甲", 1);
            wills.Rows.Add("200000002", "李四", "初中", "职校乙", 2);

            Assert.Equal(1, _helper.SaveVocationalWill(wills, "200000002"));
            // Clone copies the columns but no rows, so this saves an empty will list for s3's
            // archive code and still expects 1.
            Assert.Equal(1, _helper.SaveVocationalWill(wills.Clone(), "200000003"));

            // Both schools come back in Sort order for s2's archive code.
            Assert.Equal(new[] { "职校甲", "职校乙" }, Column(_helper.GetVocationalWill("200000002"), "SchoolName"));
            // Distinct is applied because s2 has two vocational wills and appears on more than one
            // row.
            Assert.Equal(new[] { "s2" }, Column(_helper.GetStudentHighSchoolVocationalWillList(11, "", "", "李", "2", 2), "StudentId").Distinct());
            Assert.Equal(new[] { "s1" }, Column(_helper.GetStudentHighSchoolVocationalWillList(2, "", "", "", "1", 1), "StudentId"));
            // Filtering by s3's sign-up code shows not filled, even though an empty list was saved
            // for s3.
            Assert.Equal("未填报", Single(_helper.GetStudentHighSchoolVocationalWillList(0, "", "100000003", "", "", 2))["WillInfo"]);
        }

        [Fact]
        public void WillStatusIsQueriedAndCounted()
        {
            // Plan rows are inserted directly so that name and status queries have plans to join
            // to.
            Sql("INSERT INTO HighSchoolMatriculateType (HighSchoolMatriculateTypeCode, OrgId, HighSchoolMatriculateTypeName, MatriculateTypeID) VALUES ('1001', 11, '一中统招', 1), ('2101', 21, '宜中统招', 1)");
            _helper.AddHighSchoolStudentWill(Wills("s1", "1", "1001", "2", "2101"), "s1");
            _helper.AddHighSchoolStudentWill(Wills("s3", "1", "2101"), "s3");
            // The picks rely on will ids being given in save order: ids 1 and 2 to s1's two wills,
            // and id 3 to s3's will. Pick 1 has status 1 and pick 3 has status 5.
            Sql("INSERT INTO WillPick (StudentWillID, HighSchoolMatriculateTypeCode, Status) VALUES (1, '1001', 1), (3, '2101', 5)");
            Sql("INSERT INTO StudentExamResultSummary (StudentId, SubjectOrderScore) VALUES ('s1', 500), ('s3', 600)");

            // The expected order puts s3 (SubjectOrderScore 600) before s1 (500).
            Assert.Equal(new[] { "王五", "张三" }, Column(_helper.AspirationQuery("", "1", "", "1"), "StudentName"));
            // Org "3" is s3's county and 2101 is its plan, so only s3 matches.
            Assert.Equal(new[] { "王五" }, Column(_helper.AspirationQuery("3", "", "2101", ""), "StudentName"));
            Assert.Equal(new[] { "s1", "s3" }, Column(_helper.StudentAspirationStatusList(0, "", "", "", 2, "10"), "StudentId").OrderBy(s => s));
            // County 3 with status "5" returns s3's single row, carrying the pick's status 5.
            Assert.Equal(5, Single(_helper.StudentAspirationStatusList(3, "", "", "", 1, "5"))["Status"]);
            // School 11's only picked will (s1) has status 1, so a status-5 filter finds nothing.
            Assert.Empty(_helper.StudentAspirationStatusList(11, "", "", "", 2, "5").Rows);
            DataTable all = _helper.StudentAllAspirationStatus("s1");
            // s1's picked first-batch will reports 1. The unpicked second-batch will reports 7 and
            // sits on row 1 with the second batch's name.
            Assert.Equal(new[] { "1", "7" }, Column(all, "Status"));
            Assert.Equal("第二批", all.Rows[1]["BatchName"]);

            // Plan 2101 was chosen by one student from each county: s1 via school 11 in county 2
            // and s3 via school 21 in county 3. Each county therefore totals 1, sorted because
            // order is not asserted.
            Assert.Equal(new[] { "宜州1", "金城江1" }, _helper.StaticAspriationFillByOrg(0, "2101").Rows.Cast<DataRow>().Select(r => r["OrgName"] + Convert.ToString(r["Total"])).OrderBy(s => s));
            // County 2's only student s1 chose plans 1001 and 2101, so both appear.
            Assert.Equal(new[] { "1001", "2101" }, Column(_helper.StaticAspriationFillByOrg(2, ""), "HighSchoolMatriculateTypeCode"));
            Assert.Equal("宜中统招", Single(_helper.StaticAspriationFillByOrg(3, "2101"))["HighSchoolMatriculateTypeName"]);
        }

        [Fact]
        public void DeadlinesAreAddedUpdatedListedAndDeleted()
        {
            ReverseControlHelper helper = new ReverseControlHelper();
            // Each add returns 1. The later Update addresses ControlId 2, relying on ids being
            // given in insert order.
            Assert.Equal(1, helper.Add(new ReverseControl { BatchCode = 1, Deadline = new DateTime(2026, 6, 30) }));
            Assert.Equal(1, helper.Add(new ReverseControl { BatchCode = 1, Deadline = new DateTime(2026, 7, 5, 18, 0, 0) }));
            Assert.Equal(1, helper.Update(new ReverseControl { ControlId = 2, BatchCode = 2, Deadline = new DateTime(2026, 7, 6) }));

            // GetList(0) returns all deadlines, while GetList(2) filters by batch code and joins
            // the batch name.
            Assert.Equal(2, helper.GetList(0).Rows.Count);
            DataRow row = Single(helper.GetList(2));
            Assert.Equal("第二批", row["BatchName"]);
            Assert.Equal(new DateTime(2026, 7, 6), row["Deadline"]);
            Assert.Equal(1, helper.Delete(1));
            // Deleting the same id a second time affects no row and returns 0.
            Assert.Equal(0, helper.Delete(1));
            Assert.Equal(2, Single(helper.GetList(0))["ControlId"]);
        }

        [Fact]
        public void OperationHistoryIsReadBackInTimeOrder()
        {
            OperationHistoryHelper helper = new OperationHistoryHelper();
            // Only this entry carries an account id. The log text contains a single quote, which
            // must come back unchanged.
            helper.AddOperationHistory(new OperationHistory { StudentId = "s1", AccountId = 5, OperateLog = "录取'一中'", OperateDataTime = new DateTime(2026, 7, 10, 9, 0, 0), OperateKind = 1 });
            helper.AddOperationHistoryNoAccountId(new OperationHistory { StudentId = "s1", OperateLog = "确认", OperateDataTime = new DateTime(2026, 6, 11, 9, 0, 0), OperateKind = 2 });
            helper.AddOperationHistoryNoAccountId(new OperationHistory { StudentId = "s2", OperateLog = "确认", OperateDataTime = new DateTime(2026, 6, 12), OperateKind = 2 });

            DataTable history = new WillHelper().GetOperatorHistory("s1");

            // Entries for s1 come back oldest first, regardless of insert order. s2's entry is
            // excluded.
            Assert.Equal(new[] { "确认", "录取'一中'" }, Column(history, "OperateLog"));
            Assert.Equal(new DateTime(2026, 6, 11, 9, 0, 0), history.Rows[0]["OperateDataTime"]);
        }
    }
}
