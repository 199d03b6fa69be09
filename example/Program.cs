/*
 * Runs the sample against a fresh store: it deletes old database files, runs HSExam.sql, saves and
 * lists regions through C_CityRegionDao, seeds organisations and a class with raw SQL, registers
 * two students through HSStudentHelper, then checks two username tokens. The sections must run in
 * this order, because each one reads the schema or rows that the earlier ones created.
 */
using System;
using System.Data;
using System.IO;
using DxbClient;
using HSExamBusiness.HSStudent;
using HSExamBusiness.SystemManage;
using HSExamModel.SystemManage;
using HSExamModel.TypedDataSet.HSStudent;
using Microsoft.Web.Services3.Security.Tokens;
using WseUserTokenValidation;

namespace HSExamExample
{
    /// <summary>
    /// 调用方示例: 建库, 保存并列出地区, 校验WSE用户名令牌
    /// </summary>
    public class Program
    {
        public static void Main()
        {
            // The database goes together with its -wal and -shm companion files so every run
            // starts empty; File.Delete does nothing when a file is absent, so a first run does
            // not fail here.
            foreach (string file in new[] { "hsexam-example.db", "hsexam-example.db-wal", "hsexam-example.db-shm" })
            {
                File.Delete(file);
            }
            // HSExam.sql is read from the application's base directory, not from the working
            // directory.
            DataExchangeBridge.ExecuteSql(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "HSExam.sql")));

            #region 地区
            C_CityRegionDao regionDao = new C_CityRegionDao();
            Console.WriteLine("Save 4501 河池市: Result {0}", regionDao.Save(new CCityregion { RegionCode = "4501", CodeName = "河池市" }));
            Console.WriteLine("Save 4502 金城江区: Result {0}", regionDao.Save(new CCityregion { RegionCode = "4502", CodeName = "金城江区", ParentRegionId = 1 }));
            // Reuses RegionCode 4502 from the previous line; whatever Save returns for this
            // repeated code is what gets printed.
            Console.WriteLine("Save 4502 宜州区: Result {0}", regionDao.Save(new CCityregion { RegionCode = "4502", CodeName = "宜州区", ParentRegionId = 1 }));
            // Paging goes to GetList by ref, so GetList may write into it or replace it; a page of
            // 10 holds the at most three regions saved above.
            Paging paging = new Paging { PageSize = 10, CurrentPage = 1 };
            foreach (DataRow row in regionDao.GetList(new CCityregion(), ref paging).Tables[0].Rows)
            {
                Console.WriteLine("Region {0} {1} {2} parent {3}", row["RegionId"], row["RegionCode"], row["CodeName"], row["ParentRegionId"]);
            }
            #endregion

            #region 学生: 报名两个学生并列出
            // Builds the chain 1 -> 2 -> 11, where OrgId 11 is the school that the School row, the
            // registrations and the listing below all use.
            DataExchangeBridge.ExecuteSql("INSERT INTO CityOrg (OrgId, ParentOrgId, OrgName, OrgType, Status, RegionId) VALUES (1, NULL, '河池市招生办', 1, 1, 1), (2, 1, '金城江区教育局', 2, 1, 2), (11, 2, '金城江中学', 3, 1, 2)");
            DataExchangeBridge.ExecuteSql("INSERT INTO School (OrgId, InnerSchoolCode, SchoolName) VALUES (11, 7, '金城江中学') INSERT INTO Grade (GradeId, SchoolId) VALUES (1, 11) INSERT INTO Class (ClassId, GradeId, ClassName, ClassCode) VALUES (1, 1, '初三(1)班', '4512020070301')");
            HSStudentHelper studentHelper = new HSStudentHelper();
            foreach (string name in new[] { "张三", "李四" })
            {
                HighSchoolStudentEntity hs = new HighSchoolStudentEntity();
                HighSchoolStudentEntity.HighSchoolStudentRow hsRow = hs.HighSchoolStudent.NewHighSchoolStudentRow();
                hsRow.StudentId = "";
                hsRow.OrgId = 11;
                hs.HighSchoolStudent.AddHighSchoolStudentRow(hsRow);
                StudentInfor stu = new StudentInfor();
                StudentInfor.StudentRow stuRow = stu.Student.NewStudentRow();
                stuRow.StudentId = "";
                stuRow.ClassId = 1;
                stuRow.StudentName = name;
                stu.Student.AddStudentRow(stuRow);
                // C# evaluates arguments left to right, so SaveHSStudent runs before SignUpCode
                // and StudentCode are read, and the printed codes are those on the rows after the
                // save.
                Console.WriteLine("SaveHSStudent {0}: {1}, sign-up code {2}, student code {3}", name, studentHelper.SaveHSStudent(hs, stu), hsRow.SignUpCode, stuRow.StudentCode);
            }
            foreach (DataRow row in studentHelper.GetStudentDetailBySchoolOrClass(11, 0, 0, "", 101).Rows)
            {
                Console.WriteLine("Student {0}", row["StudentName"]);
            }
            #endregion

            #region WSE主机: 校验用户名令牌
            HighSchoolExamTokenManager manager = new HighSchoolExamTokenManager();
            Console.WriteLine("Token with the HSExamWSE password: {0}", Verify(manager, new UsernameToken("school", "hsexam-example-password")));
            Console.WriteLine("Token with another password: {0}", Verify(manager, new UsernameToken("school", "guess")));
            #endregion
        }

        /// <summary>
        /// Any exception from VerifyToken, whatever its type, is reported as a refusal with its
        /// message, so a rejected token does not end Main.
        /// </summary>
        private static string Verify(UsernameTokenManager manager, UsernameToken token)
        {
            try
            {
                manager.VerifyToken(token);
                return "accepted";
            }
            catch (Exception ex)
            {
                return "refused (" + ex.Message + ")";
            }
        }
    }
}
