using System;
using System.Data;
using System.IO;
using DxbClient;
using HSExamBusiness.SystemManage;
using HSExamModel.SystemManage;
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
            foreach (string file in new[] { "hsexam-example.db", "hsexam-example.db-wal", "hsexam-example.db-shm" })
            {
                File.Delete(file);
            }
            DataExchangeBridge.ExecuteSql(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "HSExam.sql")));

            #region 地区
            C_CityRegionDao regionDao = new C_CityRegionDao();
            Console.WriteLine("Save 4501 河池市: Result {0}", regionDao.Save(new CCityregion { RegionCode = "4501", CodeName = "河池市" }));
            Console.WriteLine("Save 4502 金城江区: Result {0}", regionDao.Save(new CCityregion { RegionCode = "4502", CodeName = "金城江区", ParentRegionId = 1 }));
            Console.WriteLine("Save 4502 宜州区: Result {0}", regionDao.Save(new CCityregion { RegionCode = "4502", CodeName = "宜州区", ParentRegionId = 1 }));
            Paging paging = new Paging { PageSize = 10, CurrentPage = 1 };
            foreach (DataRow row in regionDao.GetList(new CCityregion(), ref paging).Tables[0].Rows)
            {
                Console.WriteLine("Region {0} {1} {2} parent {3}", row["RegionId"], row["RegionCode"], row["CodeName"], row["ParentRegionId"]);
            }
            #endregion

            #region WSE主机: 校验用户名令牌
            HighSchoolExamTokenManager manager = new HighSchoolExamTokenManager();
            Console.WriteLine("Token with the HSExamWSE password: {0}", Verify(manager, new UsernameToken("school", "hsexam-example-password")));
            Console.WriteLine("Token with another password: {0}", Verify(manager, new UsernameToken("school", "guess")));
            #endregion
        }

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
