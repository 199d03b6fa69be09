using System;
using System.Data;
using HSExamBusiness.HSStudent;
using HSExamBusiness.RosterPrint;
using HSExamModel.TypedDataSet.HSStudent;
using DxbClient;
using Xunit;
using Xunit.Abstractions;

namespace HSExamBusiness.Tests
{
    public class StudentTests : TestDatabase
    {
        private readonly ITestOutputHelper _out;
        public StudentTests(ITestOutputHelper o) { _out = o; }

        void Dump(DataTable t) { _out.WriteLine(t.TableName + ": " + string.Join(",", System.Linq.Enumerable.Select(System.Linq.Enumerable.Cast<DataColumn>(t.Columns), c => c.ColumnName))); foreach (DataRow r in t.Rows) _out.WriteLine(string.Join("|", r.ItemArray)); _out.WriteLine("--"); }

        [Fact]
        public void Explore()
        {
            Sql("INSERT INTO CityOrg (OrgId, ParentOrgId, OrgName, OrgType, Status, RegionId) VALUES (1, NULL, '市', 1, 1, 1), (2, 1, '金城江', 2, 1, 1), (11, 2, '一中', 3, 1, 1), (12, 2, '二中', 3, 1, 1)");
            Sql("INSERT INTO School (OrgId, InnerSchoolCode, SchoolName) VALUES (11, 7, '一中'), (12, 8, '二中')");
            Sql("INSERT INTO Grade (GradeId, SchoolId) VALUES (1, 11), (2, 12)");
            Sql("INSERT INTO Class (ClassId, GradeId, ClassName, CLASSCODE) VALUES (1, 1, '一班', '4512020070301'), (2, 2, '二班', '4512020080301')");
            HSStudentHelper h = new HSStudentHelper();
            for (int i = 0; i < 3; i++)
            {
                HighSchoolStudentEntity hs = new HighSchoolStudentEntity();
                var r = hs.HighSchoolStudent.NewHighSchoolStudentRow();
                r.StudentId = ""; r.OrgId = i < 2 ? 11 : 12;
                hs.HighSchoolStudent.AddHighSchoolStudentRow(r);
                StudentInfor st = new StudentInfor();
                var s = st.Student.NewStudentRow();
                s.StudentId = ""; s.StudentName = "学生" + i; s.ClassId = i < 2 ? 1 : 2;
                st.Student.AddStudentRow(s);
                _out.WriteLine(h.SaveHSStudent(hs, st) + " " + r.StudentId + " " + r.SignUpCode + " " + r.ArchiveCode + " " + s.StudentCode);
            }
            string id0 = DataExchangeBridge.ExecuteScalar("SELECT StudentId FROM Student WHERE StudentName = '学生0'").ToString();
            string id1 = DataExchangeBridge.ExecuteScalar("SELECT StudentId FROM Student WHERE StudentName = '学生1'").ToString();
            // update
            HighSchoolStudentEntity e = h.GetHSStudentByID(id0);
            StudentInfor si = h.GetStudentByID(id0);
            e.HighSchoolStudent[0].GraduateSchoolName = "x"; si.Student[0].StudentName = "改名";
            _out.WriteLine("upd " + h.UpdateHSStudent(e, si) + " " + si.Student[0].StudentCode);
            _out.WriteLine("bysignup " + h.GetHSStudentBySignupCode("000730002").HighSchoolStudent.Count);
            _out.WriteLine("all " + h.GetAllHighStudent.HighSchoolStudent.Count + " " + h.GetAllStudentInformation.Student.Count);
            Sql("INSERT INTO C_SexType VALUES (1, '男'), (2, '女')");
            Sql("INSERT INTO C_StudentType VALUES (1, '应届')");
            _out.WriteLine("common " + HSStudentHelper.GetAllStudentCommonData().Tables[0].Rows.Count + " " + HSStudentHelper.GetAllHSCommonData().Tables[0].Rows.Count);
            AddStudentPhotoHelper ph = new AddStudentPhotoHelper();
            _out.WriteLine("photo " + ph.UpdateStudentInfoByStudentId(id0, new byte[] { 1, 2, 3 }));
            Dump(ph.GetAllStudentInfoBySchoolOrgId(11));
            foreach (int t in new[] { 1, 50, 101, 102, 0 }) Dump(h.GetStudentDetailBySchoolOrClass(t == 1 ? 2 : 11, 0, 0, "", t));
            Dump(h.GetStudentDetailBySchoolOrClass(11, 1, 730002, "学", 0));
            Dump(h.GetExportStudentDetailBySchoolOrClass(11, 1, 0, "", 0, false));
            Dump(h.GetExportStudentDetailBySchoolOrClass(2, 0, 0, "", 1, true));
            Dump(h.GetStudentsBySchoolByOrgID(11));
            Dump(h.GetStudentByIfAgroSingletonOrIfAgroTwoDauLigation(0));
            Dump(h.GetStudentByIfAgroSingletonOrIfAgroTwoDauLigation(2));
            Dump(h.StatisticsStudentPhoto());
            Dump(h.PhotoStatus(11, 1));
            Dump(h.PhotoStatus(11, 0));
            _out.WriteLine("del " + ph.DelStudentInfoPhotoBySignUpCode("000730001"));
            Dump(h.PhotoStatus(11, 1));
            HighStudentFamilyAndResume fr = new HighStudentFamilyAndResume();
            HSFamily fam = new HSFamily();
            foreach (string who in new[] { id0, id1, id0 }) { var fm = fam.StudentFamilyMember.NewStudentFamilyMemberRow(); fm.StudentId = who; fm.MemberName = "父" + who.Substring(0, 2); fam.StudentFamilyMember.AddStudentFamilyMemberRow(fm); }
            _out.WriteLine("fam " + fr.SaveHSFamily(fam) + " " + fam.StudentFamilyMember[2].FamilyMemberId);
            HSResume res = new HSResume();
            foreach (string who in new[] { id0, id1 }) { var rr = res.StudentResume.NewStudentResumeRow(); rr.StudentId = who; rr.StartDate = new DateTime(2020, 9, 1); res.StudentResume.AddStudentResumeRow(rr); }
            _out.WriteLine("res " + fr.SaveHSResume(res));
            Dump(fr.GetFamilyByStuID(id0).StudentFamilyMember);
            Dump(new HighStudentFamilyAndResume().GetFamilyByClassID("1").StudentFamilyMember);
            Dump(new HighStudentFamilyAndResume().GetResumeByStuID(id1).StudentResume);
            Dump(new HighStudentFamilyAndResume().GetResumeByClassID("1").StudentResume);
            Roster ro = new Roster();
            Sql("INSERT INTO SchoolScholingLength (OrgId, SchoolingLengthCode) VALUES (11, 2), (12, 2)");
            Dump(ro.GetRosterData(11, 0, 0));
            Dump(ro.GetStudentStat(11));
            Dump(ro.GetIntegrativeDiathesisGradeByOrgID(11));
            Dump(ro.GetExamStudentCount(0));
            Dump(ro.GetExamStudentCount(2));
            Dump(DataExchangeBridge.ExecuteDataTable("SELECT * FROM HighSchoolStudent"));
            Dump(DataExchangeBridge.ExecuteDataTable("SELECT StudentId, ClassId, StudentCode, StudentName FROM Student"));
        }

        [Fact]
        public void Explore2()
        {
            Sql("INSERT INTO School (OrgId, InnerSchoolCode, SchoolName) VALUES (11, 7, '一中')");
            Sql("INSERT INTO Class (ClassId, GradeId, ClassName, CLASSCODE) VALUES (1, 1, '一班', '4512020070301')");
            HSStudentHelper h = new HSStudentHelper();
            HighSchoolStudentEntity hs = new HighSchoolStudentEntity();
            var r = hs.HighSchoolStudent.NewHighSchoolStudentRow();
            r.StudentId = ""; r.OrgId = 11;
            hs.HighSchoolStudent.AddHighSchoolStudentRow(r);
            StudentInfor st = new StudentInfor();
            var s = st.Student.NewStudentRow();
            s.StudentId = ""; s.ClassId = 1;
            st.Student.AddStudentRow(s);
            _out.WriteLine(h.SaveHSStudent(hs, st) + " " + DataExchangeBridge.ExecuteScalar("SELECT COUNT(*) FROM HighSchoolStudent"));
            s.StudentName = "x";
            _out.WriteLine(h.SaveHSStudent(hs, st) + " " + DataExchangeBridge.ExecuteScalar("SELECT COUNT(*) FROM HighSchoolStudent"));
            _out.WriteLine(new AddStudentPhotoHelper().UpdateStudentInfoByStudentId(s.StudentId, new byte[] { 1 }) + " " + DataExchangeBridge.ExecuteScalar("SELECT COUNT(*) FROM Student WHERE Photo IS NOT NULL"));
        }
    }
}
