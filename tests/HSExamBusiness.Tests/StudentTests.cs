/*
 * Drives the student, photo, family-and-resume and roster code against seeded orgs, schools,
 * grades and classes. Seed(true) adds three students: two in class 1 of school 11 and one in class
 * 2 of school 12, and only student 'a' has a photo. HS and Stu build one-row typed datasets with
 * an empty StudentId, so the save methods assign the id and write generated codes back into the
 * rows passed in. Row and Count reduce a row or a table size to a value one assertion can compare.
 */
using System;
using System.Data;
using System.Linq;
using DxbClient;
using HSExamBusiness.HSStudent;
using HSExamBusiness.RosterPrint;
using HSExamModel.TypedDataSet.HSStudent;
using Xunit;

namespace HSExamBusiness.Tests
{
    /// <summary>
    /// Students, lists and photo statistics, photos, family and resume, rosters.
    /// </summary>
    public class StudentTests : TestDatabase
    {
        private static void Seed(bool students)
        {
            Sql("INSERT INTO CityOrg (OrgId, ParentOrgId, OrgName, OrgType, Status, RegionId) VALUES (1, NULL, '市', 1, 1, 1), (2, 1, '金城江', 2, 1, 1), (11, 2, '一中', 3, 1, 1), (12, 2, '二中', 3, 1, 1)");
            // Two INSERT statements run as one batch; grade 1 belongs to school 11 and grade 2 to
            // school 12.
            Sql("INSERT INTO School (OrgId, InnerSchoolCode, SchoolName) VALUES (11, 7, '一中'), (12, 8, '二中') INSERT INTO Grade (GradeId, SchoolId) VALUES (1, 11), (2, 12)");
            // The class codes reappear as prefixes of the generated student codes, followed by a
            // three-digit sequence within the class.
            Sql("INSERT INTO Class (ClassId, GradeId, ClassName, CLASSCODE) VALUES (1, 1, '一班', '4512020070301'), (2, 2, '二班', '4512020080301')");
            if (students)
            {
                Sql("INSERT INTO HighSchoolStudent (StudentId, OrgId, SignUpCode, ArchiveCode, ISAREASTUDENT, RemarkLevel) VALUES ('a', 11, '000730001', '070101', 1, 'A'), ('b', 11, '000730002', '070102', 0, 'B'), ('c', 12, '000830001', '080101', 0, 'A')");
                Sql("INSERT INTO Student (StudentId, ClassId, StudentName, Photo) VALUES ('a', 1, '张三', 0x0102), ('b', 1, '李四四', NULL), ('c', 2, '王五', NULL)");
            }
        }

        private static HighSchoolStudentEntity HS(int orgId, string signUpCode)
        {
            HighSchoolStudentEntity hs = new HighSchoolStudentEntity();
            HighSchoolStudentEntity.HighSchoolStudentRow row = hs.HighSchoolStudent.NewHighSchoolStudentRow();
            // Left empty so the save assigns the 32-character id that it then shares with the
            // Student row.
            row.StudentId = "";
            row.OrgId = orgId;
            row.SignUpCode = signUpCode;
            hs.HighSchoolStudent.AddHighSchoolStudentRow(row);
            return hs;
        }

        private static StudentInfor Stu(string name, int classId, string studentCode)
        {
            StudentInfor stu = new StudentInfor();
            StudentInfor.StudentRow row = stu.Student.NewStudentRow();
            row.StudentId = "";
            row.ClassId = classId;
            row.StudentCode = studentCode;
            // A null name leaves StudentName unset, which makes the Student insert fail in the
            // rollback test.
            if (name != null)
            {
                row.StudentName = name;
            }
            stu.Student.AddStudentRow(row);
            return stu;
        }

        private static string Row(DataRow row, params string[] columns)
        {
            return string.Join(" ", columns.Select(c => row[c]));
        }

        private static int Count(string table)
        {
            // The table name is concatenated into the SQL, and the tests call this only with fixed
            // names.
            return Convert.ToInt32(DataExchangeBridge.ExecuteScalar("SELECT COUNT(*) FROM " + table));
        }

        [Fact]
        public void NewStudentsGetIdsAndNextCodesAndAreReadAndUpdated()
        {
            Seed(false);
            Sql("INSERT INTO C_SexType VALUES (1, '男'), (2, '女') INSERT INTO C_StudentType VALUES (1, '应届')");
            HSStudentHelper h = new HSStudentHelper();
            // b asks for sign-up code "123" and sb asks for a code of zeros; the asserted results
            // show both are replaced by generated codes.
            HighSchoolStudentEntity a = HS(11, null), b = HS(11, "123"), c = HS(12, null);
            StudentInfor sa = Stu("张三", 1, null), sb = Stu("李四", 1, "0000000000000000"), sc = Stu("王五", 2, null);

            Assert.True(h.SaveHSStudent(a, sa));
            Assert.True(h.SaveHSStudent(b, sb));
            Assert.True(h.SaveHSStudent(c, sc));

            string id = a.HighSchoolStudent[0].StudentId;
            Assert.Equal(32, id.Length);
            Assert.Equal(id, sa.Student[0].StudentId);
            // For the first student of school 11, the archive code equals the sign-up code, and
            // the student code is class 1's code plus 001.
            Assert.Equal("000730001|000730001|4512020070301001", a.HighSchoolStudent[0].SignUpCode + "|" + a.HighSchoolStudent[0].ArchiveCode + "|" + sa.Student[0].StudentCode);
            // The second student in the same school and class continues both sequences: 000730002
            // and 002.
            Assert.Equal("000730002|000730002|4512020070301002", b.HighSchoolStudent[0].SignUpCode + "|" + b.HighSchoolStudent[0].ArchiveCode + "|" + sb.Student[0].StudentCode);
            // School 12 starts its own sign-up sequence, and class 2 starts again at 001.
            Assert.Equal("000830001|4512020080301001", c.HighSchoolStudent[0].SignUpCode + "|" + sc.Student[0].StudentCode);
            Assert.Equal(id, h.GetHSStudentBySignupCode("000730001").HighSchoolStudent[0].StudentId);
            Assert.Equal("李四", h.GetStudentByID(b.HighSchoolStudent[0].StudentId).Student[0].StudentName);
            Assert.Equal(3, h.GetAllHighStudent.HighSchoolStudent.Count);
            Assert.Equal(3, h.GetAllStudentInformation.Student.Count);
            // Two sex-type rows and one student-type row were seeded above.
            Assert.Equal(2, HSStudentHelper.GetAllStudentCommonData().Tables[0].Rows.Count);
            Assert.Equal(1, HSStudentHelper.GetAllHSCommonData().Tables[0].Rows.Count);

            HighSchoolStudentEntity e = h.GetHSStudentByID(id);
            StudentInfor s = h.GetStudentByID(id);
            e.HighSchoolStudent[0].GraduateSchoolName = "金城江中学";
            s.Student[0].StudentName = "张三丰";
            Assert.True(h.UpdateHSStudent(e, s));
            Assert.Equal("金城江中学", new HSStudentHelper().GetHSStudentByID(id).HighSchoolStudent[0].GraduateSchoolName);
            Assert.Equal("张三丰", new HSStudentHelper().GetStudentByID(id).Student[0].StudentName);

            // The student code stays while the class stays, and follows a new class.
            s = h.GetStudentByID(id);
            s.Student[0].StudentName = "张三";
            Assert.True(h.UpdateHSStudent(h.GetHSStudentByID(id), s));
            // Saving with the class unchanged keeps code 001.
            Assert.Equal("4512020070301001", new HSStudentHelper().GetStudentByID(id).Student[0].StudentCode);
            s = h.GetStudentByID(id);
            s.Student[0].ClassId = 2;
            Assert.True(h.UpdateHSStudent(h.GetHSStudentByID(id), s));
            // Moving to class 2 takes that class's prefix and the next free number, 002, because
            // student c already holds 001 there.
            Assert.Equal("4512020080301002", new HSStudentHelper().GetStudentByID(id).Student[0].StudentCode);
        }

        [Fact]
        public void SaveRefusesTakenCodeAndMissingOrgAndKeepsBothRowsOrNeither()
        {
            Seed(false);
            HSStudentHelper h = new HSStudentHelper();
            Assert.True(h.SaveHSStudent(HS(11, null), Stu("张三", 1, null)));

            // A student code another student already holds makes Save return false.
            Assert.False(h.SaveHSStudent(HS(11, null), Stu("李四", 1, "4512020070301001")));
            // OrgId 0 also returns false.
            Assert.False(h.SaveHSStudent(HS(0, null), Stu("李四", 1, null)));
            // no name: the Student row fails, so the TransactionScope takes back the HighSchoolStudent row too
            Assert.False(h.SaveHSStudent(HS(11, null), Stu(null, 1, null)));

            // Both counts are 1, so none of the three refused saves left a row in either table.
            Assert.Equal(1, Count("HighSchoolStudent"));
            Assert.Equal(1, Count("Student"));
        }

        [Fact]
        public void StudentListsExportsAndPhotoStatistics()
        {
            Seed(true);
            HSStudentHelper h = new HSStudentHelper();

            // For county org 2 with mode 1, the students of both its schools come back.
            Assert.Equal(3, h.GetStudentDetailBySchoolOrClass(2, 0, 0, "", 1).Rows.Count);
            DataTable classes = h.GetStudentDetailBySchoolOrClass(11, 0, 0, "", 50);
            // Mode 50 returns a single ClassId column.
            Assert.Equal("ClassId", Assert.Single(classes.Columns.Cast<DataColumn>()).ColumnName);
            Assert.Equal(2, classes.Rows.Count);
            // Mode 101 keeps the students without a photo and formats the name as sign-up code,
            // name and photo state.
            Assert.Equal("[000730002] 李四四 [未照]", Single(h.GetStudentDetailBySchoolOrClass(11, 0, 0, "", 101))["StudentName"]);
            // Mode 102 keeps the students with a photo; the two-character name is padded with a
            // full-width space to line up with three-character names.
            Assert.Equal("[000730001] 张三　 [已照]", h.GetStudentDetailBySchoolOrClass(11, 0, 0, "", 102).Rows[0]["StudentName"]);
            // Filtering by school 12, class 2, a number found in c's sign-up code and the name
            // prefix 王 narrows the list to c.
            Assert.Equal("c", Single(h.GetStudentDetailBySchoolOrClass(12, 2, 830001, "王", 0))["StudentId"]);
            // A name containing a single quote returns no rows instead of breaking the query.
            Assert.Empty(h.GetStudentDetailBySchoolOrClass(0, 0, 0, "王'", 0).Rows);

            Assert.Equal("070102", h.GetExportStudentDetailBySchoolOrClass(11, 0, 0, "", 0, false).Rows[1]["ArchiveCode"]);
            // Passing true adds the Photo bytes, and row 0 is 'a', whose photo was seeded.
            DataTable photos = h.GetExportStudentDetailBySchoolOrClass(2, 0, 0, "", 1, true);
            Assert.Equal(new byte[] { 1, 2 }, photos.Rows[0]["Photo"]);
            Assert.Equal(3, photos.Rows.Count);
            Assert.Equal(2, h.GetStudentsBySchoolByOrgID(11).Rows.Count);
            Assert.Equal(3, h.GetHighSchoolStudentForSchoolByOrgId(2).Rows.Count);
            // Org 0 lists all three students; the third row belongs to school 12, whose inner code
            // is 8.
            Assert.Equal(8, h.GetHighSchoolStudentForSchoolByOrgId(0).Rows[2]["InnerSchoolCode"]);

            DataTable stat = h.StatisticsStudentPhoto();
            // Total is NoPhoto plus HasPhoto for each school: school 11 has 2 = 1 + 1.
            Assert.Equal("一中 2 1 1", Row(stat.Rows[0], "SchoolName", "Total", "NoPhoto", "HasPhoto"));
            Assert.Equal("二中 1 1 0", Row(stat.Rows[1], "SchoolName", "Total", "NoPhoto", "HasPhoto"));
            // PhotoStatus with 1 lists students who have a photo, and with 0 those who do not.
            Assert.Equal("张三", Single(h.PhotoStatus(11, 1))["StudentName"]);
            Assert.Equal("李四四", Single(h.PhotoStatus(11, 0))["StudentName"]);
        }

        [Fact]
        public void PhotosAreStoredListedAndCleared()
        {
            Seed(true);
            AddStudentPhotoHelper p = new AddStudentPhotoHelper();
            HSStudentHelper h = new HSStudentHelper();

            DataTable list = p.GetAllStudentInfoBySchoolOrgId(11);
            Assert.Equal("000730002 一班 李四四", Row(list.Rows[1], "SignUpCode", "ClassName", "StudentName"));
            // The return value is the number of rows updated, so an unknown student id gives 0.
            Assert.Equal(1, p.UpdateStudentInfoByStudentId("b", new byte[] { 3, 4 }));
            Assert.Equal(0, p.UpdateStudentInfoByStudentId("x", new byte[] { 5 }));
            Assert.Equal(new byte[] { 3, 4 }, h.GetStudentByID("b").Student[0].Photo);
            Assert.Equal(2, h.PhotoStatus(11, 1).Rows.Count);

            // Clearing by sign-up code removes a's photo, leaving b as the only student of school
            // 11 with one; a null code gives 0.
            Assert.Equal(1, p.DelStudentInfoPhotoBySignUpCode("000730001"));
            Assert.Equal(0, p.DelStudentInfoPhotoBySignUpCode(null));
            Assert.Equal("李四四", Single(h.PhotoStatus(11, 1))["StudentName"]);
        }

        [Fact]
        public void FamilyAndResumeAreSavedAndReadByStudentAndClass()
        {
            Seed(true);
            HighStudentFamilyAndResume fr = new HighStudentFamilyAndResume();
            HSFamily family = new HSFamily();
            foreach (string who in new[] { "a", "c", "a" })
            {
                HSFamily.StudentFamilyMemberRow m = family.StudentFamilyMember.NewStudentFamilyMemberRow();
                m.StudentId = who;
                m.MemberName = "父" + who;
                family.StudentFamilyMember.AddStudentFamilyMemberRow(m);
            }
            HSResume resume = new HSResume();
            foreach (string who in new[] { "a", "a", "c" })
            {
                HSResume.StudentResumeRow r = resume.StudentResume.NewStudentResumeRow();
                r.StudentId = who;
                // Each row's year is 2021 minus the rows already added, so a gets 2021 and 2020
                // and c gets 2019.
                r.StartDate = new DateTime(2021 - resume.StudentResume.Count, 9, 1);
                resume.StudentResume.AddStudentResumeRow(r);
            }

            Assert.Equal(3, fr.SaveHSFamily(family));
            // The save writes the generated ids back into the dataset rows, so the third member
            // holds 3.
            Assert.Equal(3, family.StudentFamilyMember[2].FamilyMemberId);
            Assert.Equal(3, fr.SaveHSResume(resume));

            Assert.Equal(2, new HighStudentFamilyAndResume().GetFamilyByStuID("a").StudentFamilyMember.Count);
            // Class 2 holds only student c, so its family list starts with c's member.
            Assert.Equal("父c", new HighStudentFamilyAndResume().GetFamilyByClassID("2").StudentFamilyMember[0].MemberName);
            HSResume byStudent = new HighStudentFamilyAndResume().GetResumeByStuID("a");
            // a's first resume row is 2020 although 2021 was added first, so rows come back in
            // ascending start-date order.
            Assert.Equal(2020, byStudent.StudentResume[0].StartDate.Year);
            Assert.Equal(2, byStudent.StudentResume.Count);
            // Class 1 holds a and b, but only a has resume rows.
            Assert.Equal(2, new HighStudentFamilyAndResume().GetResumeByClassID("1").StudentResume.Count);
        }

        [Fact]
        public void RostersRenameAndDropColumnsAndCount()
        {
            Seed(true);
            Sql("INSERT INTO SchoolScholingLength (OrgId, SchoolingLengthCode) VALUES (11, 2), (12, 2) UPDATE Student SET Nation = '壮族' WHERE StudentId = 'a'");
            HSFamily family = new HSFamily();
            HSFamily.StudentFamilyMemberRow parent = family.StudentFamilyMember.NewStudentFamilyMemberRow();
            parent.StudentId = "a";
            parent.MemberName = "张父";
            // Set through the indexer because the test uses no typed property for this column.
            parent["UnitName"] = "金城江电厂";
            family.StudentFamilyMember.AddStudentFamilyMemberRow(parent);
            new HighStudentFamilyAndResume().SaveHSFamily(family);
            Roster roster = new Roster();

            DataTable data = roster.GetRosterData(11, 0, 0);
            // GetRosterData renames its columns to these headers in this order, and drops the
            // columns that are not listed.
            Assert.Equal("中考报名号,准考证号,姓名,性别,出生日期,民族,考生类别,所在学校,班级,家长姓名,家长工作单位,联系电话,家庭地址,邮政编码",
                string.Join(",", data.Columns.Cast<DataColumn>().Select(col => col.ColumnName)));
            Assert.Equal("000730001 张三 壮族 一中 一班 张父 金城江电厂", Row(data.Rows[0], "中考报名号", "姓名", "民族", "所在学校", "班级", "家长姓名", "家长工作单位"));
            // Only school 11's two students are listed.
            Assert.Equal(2, data.Rows.Count);

            DataTable stat = roster.GetStudentStat(11);
            Assert.Equal(2, Convert.ToInt32(Single(stat)["StudentCount"]));
            // Row 1 is student b, seeded with RemarkLevel B.
            Assert.Equal("B", roster.GetIntegrativeDiathesisGradeByOrgID(11).Rows[1]["RemarkLevel"]);

            DataTable count = roster.GetExamStudentCount(0);
            // GetExamStudentCount gives one row per school: inner code, name, student count and
            // the parent org's name.
            Assert.Equal("8 二中 1 金城江", Row(count.Rows[1], "学校代码", "学校名称", "考生人数", "所属城区"));
            Assert.Equal(2, count.Rows.Count);
            // An argument of 1 returns no rows from this seed, while 0 returned both schools.
            Assert.Empty(roster.GetExamStudentCount(1).Rows);
        }
    }
}
