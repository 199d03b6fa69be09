/*
 * Exercises ExamPlanHelper for exam points, seating, late students and admission-ticket XML, and
 * StudentExamResultHelper for importing, ranking and deleting results. Every test calls Seed first
 * and usually seats the whole city with ArrangeExamStudent(3, 0) on a fresh helper. Later
 * assertions read the seats, rooms and printouts that seating produced. Seated archive codes are
 * expected to be the point school's code, room and seat, two digits each, so point 1 room 2 seat 3
 * gives "070203".
 */
using System;
using System.Data;
using System.Xml;
using DxbClient;
using HSExamBusiness.ExamPlanLogic;
using HSExamBusiness.StudentAspirationManagement;
using Xunit;

namespace HSExamBusiness.Tests
{
    /// <summary>
    /// Exam points and seating, late students, admission tickets, exam results.
    /// </summary>
    public class ExamPlanTests : TestDatabase
    {
        /// <summary>
        /// Counties 2 and 3; point 1 at 一中 (code 7) seats 一中 and 二中 (s1-s5), point 2 at 宜州中学 (code 9) seats s6-s7; s8 of 三中 has no point.
        /// </summary>
        private static void Seed()
        {
            Sql("INSERT INTO CityOrg (OrgId, ParentOrgId, OrgName, OrgType, Status, RegionId) VALUES (2, 1, '金城江区', 2, 1, 1), (3, 1, '宜州区', 2, 1, 1), (11, 2, '一中', 3, 1, 1), (12, 2, '二中', 3, 1, 1), (13, 2, '三中', 3, 1, 1), (21, 3, '宜州中学', 3, 1, 1)");
            Sql("INSERT INTO School (OrgId, InnerSchoolCode, SchoolName) VALUES (11, 7, '一中'), (12, 8, '二中'), (13, 5, '三中'), (21, 9, '宜州中学')");
            // HighSchool receives one row per School row, all in region 1.
            Sql("INSERT INTO HighSchool (OrgId, SchoolName, RegionId) SELECT OrgId, SchoolName, 1 FROM School");
            // orgs[i - 1] is the school of student s{i}: s1-s3 at 11, s4-s5 at 12, s6-s7 at 21 and
            // s8 at 13. ClassId 1 + i % 2 puts even-numbered students in class 1, so class 1 holds
            // s2, s4, s6 and s8.
            int[] orgs = { 11, 11, 11, 12, 12, 21, 21, 13 };
            for (int i = 1; i <= orgs.Length; i++)
            {
                // The sign-up code is a fixed prefix plus i, so s8 gets 100000008 and s2 gets
                // 100000002.
                Sql(string.Format("INSERT INTO HighSchoolStudent (StudentId, OrgId, SignUpCode) VALUES ('s{0}', {1}, '10000000{0}'); INSERT INTO Student (StudentId, ClassId, StudentName) VALUES ('s{0}', {2}, '学生{0}')", i, orgs[i - 1], 1 + i % 2));
            }
            // Point 1 sits at school 11 with 2 rooms, and point 2 at school 21 with 3 rooms.
            // School 13 is linked to no point.
            Sql("INSERT INTO ExamPoint (ExamPointID, OrgId, ExamRoomSum) VALUES (1, 11, 2), (2, 21, 3); INSERT INTO ExamPointSchool (ExamPointID, OrgId) VALUES (1, 11), (1, 12), (2, 21)");
        }

        private static int Count(string table)
        {
            // The argument is appended to the SQL text as-is, so a caller can pass a WHERE clause
            // along with the table name.
            return Convert.ToInt32(DataExchangeBridge.ExecuteScalar("SELECT COUNT(*) FROM " + table));
        }

        /// <summary>
        /// Columns.Add with only a name creates string columns. Each row's values are given in the
        /// order of the comma-separated column names.
        /// </summary>
        private static DataTable Table(string columns, params object[][] rows)
        {
            DataTable table = new DataTable();
            foreach (string column in columns.Split(','))
            {
                table.Columns.Add(column);
            }
            foreach (object[] row in rows)
            {
                table.Rows.Add(row);
            }
            return table;
        }

        [Fact]
        public void ExamPointsAreListedAndTheCityIsSeated()
        {
            Seed();
            ExamPlanHelper plan = new ExamPlanHelper();
            // Only school 13 has no exam point. It is listed as "[code] name" with its student
            // count.
            Assert.Equal("[5] 三中(1人)", Single(plan.GetLeaveSchools(0, 0))["SCHOOLNAME"]);
            Assert.Equal(2, plan.GetLeaveSchools(2, 1).Rows.Count);
            Assert.Equal(2, plan.GetExamPointByOrgID(0, 1).Rows.Count);
            Assert.Equal(2, plan.GetExamPointByOrgID(2, 2).Rows.Count);
            // Point 1 seats schools 11 and 12, which hold s1-s5. CollectExamPointStudentCount
            // takes a semicolon-terminated id list and gives the same 5.
            Assert.Equal(5, plan.GetExamPointStudentCount(1));
            Assert.Equal(5, plan.CollectExamPointStudentCount(" 1;"));

            Assert.True(plan.ArrangeExamStudent(2, 0));
            Assert.True(new ExamPlanHelper().ArrangeExamStudent(3, 0));

            DataTable list = plan.GetArrangeList(255, 0);
            Assert.Equal(7, list.Rows.Count);
            // Seven students are seated, all but s8. Distinct archive codes show that no seat is
            // given twice.
            Assert.Equal(7, list.DefaultView.ToTable(true, "ArchiveCode").Rows.Count);
            foreach (DataRow row in list.Rows)
            {
                Assert.InRange(Convert.ToInt32(row["SEATNO"]), 1, 3);
                // Point 1's school code is 7 and point 2's is 9. Seat numbers stay within 1-3
                // because five students fill two rooms.
                Assert.Equal(string.Format("{0:D2}{1:D2}{2:D2}", Convert.ToInt32(row["EXAMPOINTID"]) == 1 ? 7 : 9, Convert.ToInt32(row["EXAMROOM"]), Convert.ToInt32(row["SEATNO"])), row["ArchiveCode"]);
            }
            // Point 1 uses both of its rooms, while point 2 seats its two students in one of its
            // three rooms.
            Assert.Equal(2, plan.GetExamRoomByExamPointId(1).Rows.Count);
            Assert.Single(plan.GetExamRoomByExamPointId(2).Rows);
        }

        [Fact]
        public void CountySeatingReplacesOnlyItsCountyAndKeepsToItsRooms()
        {
            Seed();
            // County 4 has no schools. Point 3 sits at school 13 with one room and has no
            // ExamPointSchool rows.
            Sql("INSERT INTO CityOrg (OrgId, ParentOrgId, OrgName, OrgType, Status, RegionId) VALUES (4, 1, '罗城县', 2, 1, 1); INSERT INTO ExamPoint (ExamPointID, OrgId, ExamRoomSum) VALUES (3, 13, 1)");
            Assert.True(new ExamPlanHelper().ArrangeExamStudent(3, 0));
            ExamPlanHelper plan = new ExamPlanHelper();
            // Seating county 4 fails because it has no students to seat. County 2 succeeds.
            Assert.False(plan.ArrangeExamStudent(2, 4));
            Assert.True(plan.ArrangeExamStudent(2, 2));

            Assert.Equal(4, plan.GetArrangeList(1, 0).Rows.Count);
            Assert.Equal(2, plan.GetExamRoomByExamPointId(1).Rows.Count);
            Assert.Single(plan.GetExamRoomByExamPointId(2).Rows);
            Assert.Equal(2, plan.GetUnarrangeExamStudents(2).Rows.Count);
            // After county 2 is re-seated, county 3 still has no unseated students, while county 2
            // reports two.
            Assert.Empty(plan.GetUnarrangeExamStudents(3).Rows);

            plan = new ExamPlanHelper();
            Assert.Equal(4, plan.ArrangeMissExamStudent(3, "s8"));
            Assert.Equal(8, plan.ArrangeMissExamStudent(1, "s8"));
        }

        [Fact]
        public void DeletedExamPointsLeaveNothingToSeat()
        {
            Seed();
            new ExamPlanHelper().ArrangeExamStudent(3, 0);
            ExamPlanHelper plan = new ExamPlanHelper();
            // Update runs raw SQL and returns the affected row count.
            Assert.Equal(1, plan.Update("UPDATE ExamPoint SET ExamRoomSum = 4 WHERE ExamPointID = 2"));

            // Deleting point 1 removes its seats and rooms. Schools 11, 12 and 13 are then all
            // listed as having no point.
            Assert.True(plan.DeleteExamPointByID(1));
            Assert.Empty(plan.GetArrangeList(1, 0).Rows);
            Assert.Empty(plan.GetExamRoomByExamPointId(1).Rows);
            Assert.Equal(3, plan.GetLeaveSchools(0, 0).Rows.Count);
            // The one remaining point shows the room count set by the raw update.
            Assert.Equal(4, Convert.ToInt32(Single(plan.GetExamPointByOrgID(0, 1))["ExamRoomSum"]));

            Assert.True(plan.DeleteExamPointByID(2));
            // With no exam points left, city-wide seating returns false.
            Assert.False(new ExamPlanHelper().ArrangeExamStudent(3, 0));
        }

        [Fact]
        public void LateStudentIsFoundAndSeatedInTheLastRoom()
        {
            Seed();
            new ExamPlanHelper().ArrangeExamStudent(3, 0);
            ExamPlanHelper plan = new ExamPlanHelper();
            // After city seating only s8, whose school has no point, is unseated.
            Assert.Equal("s8", Single(plan.GetUnarrangeExamStudents(0))["StudentId"]);
            Assert.Single(plan.GetUnarrangeExamStudentsBysignUpCode("100000008", 2).Rows);
            // s8's school is in county 2, so a name search limited to county 3 finds nothing.
            Assert.Empty(plan.GetUnarrangeExamStudentsByName("学生8", 3).Rows);
            // A name with a trailing quote is expected to return an empty result rather than fail.
            Assert.Empty(plan.GetUnarrangeExamStudentsByName("学生8'", 0).Rows);
            Assert.Single(plan.GetUnarrangeExamStudentsBySchoolName("三", 0).Rows);

            // An unknown student id returns 2, while seating s8 into point 1 returns 1.
            Assert.Equal(2, plan.ArrangeMissExamStudent(1, "s9"));
            Assert.Equal(1, plan.ArrangeMissExamStudent(1, "s8"));

            Assert.Empty(plan.GetUnarrangeExamStudents(0).Rows);
            // Point 1's five students take seats 1-3 of room 1 and seats 1-2 of room 2, so s8
            // lands in room 2 seat 3 and gets archive code "070203".
            Assert.Equal("s8", new StudentExamResultHelper().FinHighSchoolStudentIdByArchiveCode("070203"));
        }

        [Fact]
        public void AdmissionTicketsComeFourToAPage()
        {
            Seed();
            new ExamPlanHelper().ArrangeExamStudent(3, 0);
            ExamPlanHelper plan = new ExamPlanHelper();
            XmlDocument point = new XmlDocument();
            // Point 1 has five seated students. At four per page that makes one full page and a
            // second page with one student.
            point.LoadXml(plan.ExamWarrantPrintData((byte)1));
            XmlNodeList pages = point.SelectNodes("/archive/pages/page");
            Assert.Equal(2, pages.Count);
            Assert.Equal(4, pages[0].SelectNodes("stu").Count);
            Assert.Equal("一中", ((XmlElement)pages[1].FirstChild).GetAttribute("ExamPointName"));
            Assert.Single(pages[1].ChildNodes);

            // The whole-city printout includes s8 as well as the seated students. County 3 has
            // only s6 and s7.
            Assert.Equal(8, Students(plan.ExamWarrantPrintData(0, 0)).Count);
            Assert.Equal(2, Students(plan.ExamWarrantPrintData(3, 0)).Count);
            Assert.Equal(2, Students(plan.ExamWarrantPrintData(1, 2, "0702-01", "070299")).Count);
            Assert.Equal(2, Students(plan.ExamWarrantPrintData(2, "070101, 070102'", "-2", 0)).Count);
            Assert.Equal("学生3", ((XmlElement)Students(plan.ExamWarrantPrintData(11, "100000002", "100000003", 2))[0]).GetAttribute("StudentName"));
            // Class 1 holds s2, s4, s6 and s8.
            Assert.Equal(4, plan.ExamWarrantPrintDataByClassId("1").Tables[0].Rows.Count);
        }

        private static XmlNodeList Students(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            // Collects every stu element in the document, whatever page it is on.
            return doc.SelectNodes("//stu");
        }

        [Fact]
        public void ExamResultsAreImportedOrderedAndDeleted()
        {
            Seed();
            // Archive codes are set equal to sign-up codes so that lookups by archive code find
            // students.
            Sql("UPDATE HighSchoolStudent SET ArchiveCode = SignUpCode; INSERT INTO C_Subject (SubjectId, CodeName) VALUES (1, '语文'), (2, '数学')");
            StudentExamResultHelper results = new StudentExamResultHelper();
            Assert.Equal("s2", results.FinHighSchoolStudentIdByArchiveCode("100000002"));
            // Lookups of an unknown archive code or subject name return null rather than throwing.
            Assert.Null(results.FinHighSchoolStudentIdByArchiveCode("100000009"));
            Assert.Equal("2", results.FinSubjectIdByName("数学"));
            Assert.Null(results.FinSubjectIdByName("物理"));

            Assert.True(results.InsertStudentExamResult(Table("ExamScore,StudentId,SubjectId,ExamResult", new object[] { 100, "s1", 1, "A" }, new object[] { 90, "s1", 2, "B" })));
            // Id and Total are stored as StudentId and SumScore, as the scalar check below reads.
            Assert.True(results.InsertStudentScore(Table("Id,Total", new object[] { "s1", 500 }, new object[] { "s2", 480 })));
            Assert.True(results.InsertStudentExamResultSummary(Table("Id,CnLevel,Cn,MathLevel,Math", new object[] { "s1", "B", 99, "A", 120 }, new object[] { "s2", "A", 100, "B", 90 })));
            Assert.Equal(100m, Convert.ToDecimal(DataExchangeBridge.ExecuteScalar("SELECT ExamScore FROM StudentExamResult WHERE SubjectId = 1")));
            Assert.Equal(480m, Convert.ToDecimal(DataExchangeBridge.ExecuteScalar("SELECT SumScore FROM StudentScore WHERE StudentId = 's2'")));

            Assert.True(results.UpdateSubjectOrderScore("s1", "100000001"));
            // The student id may be null, in which case the archive code alone identifies the
            // student.
            Assert.True(results.UpdateSubjectOrderScore(null, "100000002"));
            // s2 ends with the higher SubjectOrderScore, although s1 has the higher total (500
            // against 480), so the order score is not that total alone.
            Assert.Equal("s2", DataExchangeBridge.ExecuteScalar("SELECT StudentId FROM StudentExamResultSummary ORDER BY SubjectOrderScore DESC"));
            Assert.Equal(2, Count("StudentExamResultSummary WHERE SubjectOrderScore > 0"));

            results.DelStudentExamResult();
            // DelStudentExamResult empties all three result tables.
            Assert.Equal(0, Count("StudentScore") + Count("StudentExamResult") + Count("StudentExamResultSummary"));
        }
    }
}
