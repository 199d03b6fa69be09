/*
 * Exercises MatriculateList filters and orderings over students seeded by Stu, and SchoolGrouping
 * over seeded schools, regions and groups. Each student's archive code is the junior school id
 * followed by its number, so lists are compared as comma-joined codes through Codes. Expected
 * lists show the filters at work: will school, area flag, recruit type and will status. They also
 * show the order by SumScore, with CombinedScore breaking ties.
 */
using System.Data;
using System.Linq;
using HSExamBusiness.Matriculate;
using Xunit;

namespace HSExamBusiness.Tests
{
    /// <summary>
    /// Matriculation lists and school groups.
    /// </summary>
    public class MatriculateTests : TestDatabase
    {
        /// <summary>
        /// A student of junior school <paramref name="school"/> (archive code school + n) with a sum score and a will to <paramref name="will"/>.
        /// </summary>
        private static void Stu(int n, string name, int school, int area, int score, int will, int type, int status)
        {
            Sql(string.Format("INSERT INTO Student (StudentId, StudentName) VALUES ('s{0}', '{1}')", n, name));
            // The archive code is the school id followed by n, so school 5 and n 2 give "52".
            // ISAREASTUDENT takes the area flag.
            Sql(string.Format("INSERT INTO HighSchoolStudent (StudentId, OrgId, ArchiveCode, ISAREASTUDENT) VALUES ('s{0}', {1}, '{1}{0}', {2})", n, school, area));
            // Every student starts with CombinedScore 80, so a test that raises one student's
            // value decides ties on SumScore.
            Sql(string.Format("INSERT INTO StudentExamResultSummary (StudentId, SumScore, CombinedScore) VALUES ('s{0}', {1}, 80)", n, score));
            // Each student has exactly one will: target school, recruit type and status.
            Sql(string.Format("INSERT INTO STUDENTWILL (STUDENTID, ORGID, RECRUITTYPECODE, STATUS) VALUES ('s{0}', {1}, {2}, {3})", n, will, type, status));
        }

        /// <summary>
        /// The archive codes of a list, in its order or sorted.
        /// </summary>
        private static string Codes(DataTable table, bool sort = false)
        {
            var codes = table.Rows.Cast<DataRow>().Select(r => r["ArchiveCode"].ToString());
            // Unsorted keeps the query's order so that ranking can be asserted, while sorting
            // suits lists whose order is not defined.
            return string.Join(",", sort ? codes.OrderBy(c => c) : codes);
        }

        [Fact]
        public void MatriculationListsFollowSchoolAndAreaFilters()
        {
            Stu(1, "张一", 5, 1, 620, 10, 2, 1);
            Stu(2, "张二", 5, 0, 650, 10, 2, 2);
            Stu(3, "李三", 6, 1, 700, 11, 2, 3);
            Stu(4, "王四", 6, 0, 690, 10, 6, 2);
            Stu(5, "张五", 6, 1, 620, 11, 2, 2);
            Sql("UPDATE StudentExamResultSummary SET CombinedScore = 90 WHERE StudentId = 's5'");
            MatriculateList list = new MatriculateList { WillSchoolID = 0, AreaStudent = 2 };

            // s4 (recruit type 6) is left out. s1 and s5 both have 620, and s5's CombinedScore 90
            // puts 65 ahead of 51.
            Assert.Equal("63,52,65,51", Codes(list.SearchMatriStudents()));
            // The final list drops s3, whose will has status 3.
            Assert.Equal("52,65,51", Codes(list.SearchFinalMatriStudents()));
            DataTable all = list.SearchFinalMatriculateStudentsWithAllInfo();
            // The full-info list keeps only status-2 wills, so s1 (status 1) drops out as well.
            Assert.Equal("52,65", Codes(all, true));
            Assert.Equal("2", all.Select("ArchiveCode = '65'")[0]["Num"].ToString());

            list.WillSchoolID = 10;
            // Only s1 and s2 chose school 10, ordered 650 before 620.
            Assert.Equal("52,51", Codes(list.SearchMatriStudents()));
            list.AreaStudent = 1;
            Assert.Equal("51", Codes(list.SearchMatriStudents()));
            Assert.Empty(list.SearchFinalMatriculateStudentsWithAllInfo().Rows);
            list.AreaStudent = 0;
            Assert.Equal("52", Codes(list.SearchFinalMatriStudents()));
            list.RecruitTypeCode = 6;
            // With recruit type 6 at school 10 and area 0, only s4 remains.
            Assert.Equal("64", Codes(list.SearchFinalMatriculateStudentsWithAllInfo()));
        }

        [Fact]
        public void InnerListsTakeRecruitTypes7And9AsPairs()
        {
            Stu(1, "张一", 5, 1, 600, 10, 6, 2);
            Stu(2, "张二", 5, 1, 650, 10, 7, 1);
            Stu(3, "李三", 6, 1, 700, 10, 8, 2);
            Stu(4, "王四", 6, 1, 690, 11, 9, 3);
            Stu(5, "张五", 6, 1, 620, 11, 2, 2);
            Stu(6, "张六", 6, 1, 610, 11, 9, 1);
            MatriculateList list = new MatriculateList();

            // Type 7 also returns the type-6 student (51), so 6 and 7 are listed together.
            Assert.Equal("51,52", Codes(list.InnerMatriculateList(0, 7, 0).Tables[0]));
            // Type 9 pairs with type 8, giving 63 and 66. s4 (type 9, status 3) is left out.
            Assert.Equal("63,66", Codes(list.InnerMatriculateList(1, 9, 0).Tables[0]));
            Assert.Equal("65", Codes(list.InnerMatriculateList(0, 2, 0).Tables[0]));
            // With type 0, every student except s4 (status 3) is listed.
            Assert.Equal("51,52,63,65,66", Codes(list.InnerMatriculateList(0, 0, 0).Tables[0]));
            // Limiting to school 11 drops 63, whose will is for school 10.
            Assert.Equal("66", Codes(list.InnerMatriculateList(6, 9, 11).Tables[0]));

            Assert.Equal("52", Codes(list.InnerAllMatriculateList(0, 7, 0).Tables[0]));
            Assert.Equal("52,51,63", Codes(list.InnerAllMatriculateList(0, 0, 10).Tables[0]));
            Assert.Equal("65,66", Codes(list.InnerAllMatriculateList(6, 0, 11).Tables[0]));
        }

        [Fact]
        public void StudentSearchMatchesArchiveAndNamePrefixes()
        {
            Stu(1, "张一", 5, 1, 600, 10, 2, 1);
            Stu(2, "李二", 5, 1, 650, 10, 2, 1);
            Stu(3, "张三", 6, 1, 700, 10, 2, 1);
            MatriculateList list = new MatriculateList();

            // Both arguments match prefixes: "5" matches archive codes starting with 5, and the
            // name fragment matches names starting with it.
            Assert.Equal("51,52", Codes(list.SearchStudentByCondition("5", null).Tables[0], true));
            Assert.Equal("51,63", Codes(list.SearchStudentByCondition("", "张").Tables[0], true));
            Assert.Equal("63", Codes(list.SearchStudentByCondition("6", "张").Tables[0]));
            Assert.Empty(list.SearchStudentByCondition("1", null).Tables[0].Rows);
            // An archive code must start with the fragment ("1" matches none). "三" appears only as
            // the last character of a name, so it also matches nothing.
            Assert.Empty(list.SearchStudentByCondition(null, "三").Tables[0].Rows);

            string students = string.Join(",", Enumerable.Range(10, 30).Select(i => string.Format("('t{0}', '张{0}')", i)));
            Sql("INSERT INTO Student (StudentId, StudentName) VALUES " + students);
            // Archive codes here are "7" followed by the student id, for example "7t10". All 30
            // rows must come back, so the search returns at least 30 rows.
            Sql("INSERT INTO HighSchoolStudent (StudentId, OrgId, ArchiveCode) SELECT StudentId, 7, '7' + StudentId FROM Student WHERE StudentId LIKE 't%'");
            Assert.Equal(30, list.SearchStudentByCondition(null, "张").Tables[0].Rows.Count);
            Assert.Equal(30, list.SearchStudentByCondition("7", "张").Tables[0].Rows.Count);
        }

        [Fact]
        public void SchoolStatisticsExportAndWindowNumbers()
        {
            Stu(1, "张一", 5, 1, 600, 10, 2, 1);
            Stu(2, "张二", 5, 0, 650, 10, 2, 2);
            Stu(3, "李三", 6, 1, 700, 10, 6, 2);
            Stu(4, "王四", 6, 0, 500, 11, 2, 1);
            Stu(5, "张五", 6, 1, 620, 10, 2, 1);
            // Plans exist for schools 10 and 11 only. School 12 then reports PLANNUM 0.
            Sql("INSERT INTO SCHOOLRECRUITTYPEPLAN (ORGID, RECRUITTYPECODE, PLANNUM) VALUES (10, 2, 100), (10, 6, 20), (11, 2, 50)");
            Sql("INSERT INTO STUDENTWILLSYMBOL (STUDENTID) VALUES ('s1'), ('s2')");
            Sql("INSERT INTO Account (AccountId, FrameworkId, UserName, Status, winno) VALUES (1, 1, 'a', 1, '1'), (2, 1, 'b', 1, NULL), (3, 1, 'c', 1, '2')");
            MatriculateList list = new MatriculateList();

            DataTable stat = list.GetStatNum(10);
            Assert.Equal(3, stat.Rows.Count);
            Assert.Equal("0:2", stat.Rows[0]["RECRUITTYPECODE"] + ":" + stat.Rows[0]["PLANNUM"]);
            Assert.Equal(0, Single(list.GetStatNum(12))["PLANNUM"]);
            Assert.Equal("s1", Single(list.GetStudentWillSymbol("s1").Tables[0])["STUDENTID"]);
            Assert.Empty(list.GetStudentWillSymbol("s9").Tables[0].Rows);
            // Account 2 has a NULL winno and is excluded, leaving accounts 1 and 3.
            Assert.Equal("1,3", string.Join(",", list.GetWinNos().Tables[0].Rows.Cast<DataRow>().Select(r => r["AccountId"])));
            // One row comes back for each of the five seeded wills.
            Assert.Equal(5, list.GetAllStudentCurrentStatus().Tables[0].Rows.Count);
            // School 10's status-2 wills belong to s3 (700) and s2 (650), listed by descending
            // score. s1 and s5 have status 1.
            Assert.Equal("63,52", Codes(list.GetExportAndPrintMatriList(10).Tables[0]));
        }

        [Fact]
        public void SchoolGroupsListRemaindersAndQuotas()
        {
            Sql("INSERT INTO School (OrgId, InnerSchoolCode, SchoolName) VALUES (5, 1, '一中'), (6, 2, '二中'), (10, 3, '高中'), (11, 4, '民中')");
            // Schooling-length-2 schools 5 and 6 differ in having an enrollee group. Length-3
            // schools 10 and 11 differ in having an enroller group.
            Sql("INSERT INTO SchoolScholingLength (OrgId, SchoolingLengthCode, ENROLLEEGROUPID, ENROLLERGROUPID) VALUES (5, 2, NULL, 1), (6, 2, 1, NULL), (10, 3, 1, NULL), (11, 3, NULL, 1)");
            Sql("INSERT INTO C_CityRegion (RegionId, RegionCode, CodeName, ParentRegionId) VALUES (1, '4512', '河池', 0), (2, '451202', '金城江', 1)");
            Sql("INSERT INTO ENROLLERGROUP (ENROLLERGROUPID, GROUPNAME, STATUS) VALUES (1, '高一组', 1), (2, '高二组', 0)");
            Sql("INSERT INTO ENROLLEEGROUP (ENROLLEEGROUPID, GROUPNAME, STATUS, REGIONID) VALUES (1, '初一组', 1, 2), (2, '初二组', 1, NULL)");
            SchoolGrouping grouping = new SchoolGrouping();

            // For length 2 the school without an enrollee group (5) remains. For length 3 the
            // school without an enroller group (10) remains.
            Assert.Equal("一中", Single(grouping.GetSchoolRemainder(2).Tables["SchoolRemainder"])["SCHOOLNAME"]);
            Assert.Equal("高中", Single(grouping.GetSchoolRemainder(3).Tables[0])["SCHOOLNAME"]);

            DataSet groups = grouping.GetGroupsList();
            DataTable regions = groups.Tables["CityRegion"];
            // The region table starts with a -1 row with an empty name, then the seeded regions in
            // id order.
            Assert.Equal("-1:,1:河池,2:金城江", string.Join(",", regions.Rows.Cast<DataRow>().Select(r => r["REGIONID"] + ":" + r["REGIONNAME"])));
            // Enroller groups are listed with type 3 and no region, and enrollee groups with type
            // 2 and their region's name. A NULL REGIONID gives an empty region.
            Assert.Equal("高二组:3::0,高一组:3::1,初一组:2:金城江:1,初二组:2::1",
                string.Join(",", groups.Tables["SchoolGroups"].Rows.Cast<DataRow>().Select(r => r["groupname"] + ":" + r["grouptype"] + ":" + r["groupregion"] + ":" + r["groupstatus"])));
            Assert.Equal("3:高中组,2:初中组", string.Join(",", groups.Tables["GroupType"].Rows.Cast<DataRow>().Select(r => r["grouptypeid"] + ":" + r["grouptypename"])));

            Assert.Equal(2, grouping.GetEnrolleeGroupsByEnrollerGroupID(1).Tables[0].Rows.Count);
            // An unknown enroller group id returns an empty table rather than failing.
            Assert.Empty(grouping.GetEnrolleeGroupsByEnrollerGroupID(9).Tables[0].Rows);
        }
    }
}
