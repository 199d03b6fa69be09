/*
 * Loads one account through the base class by its ID, builds a '#'-delimited string of that
 * account's role right IDs, and decides per function whether the account may use it. GetRight
 * checks the loaded account's FrameworkId through RightJudge. RightJudge either looks up the
 * framework row's city organisation type or compares the framework ID directly. An instance made
 * with the parameterless constructor denies every function.
 */
using HSExamModel.TypedDataSet;
using HSExamModel.TypedDataSet.School;
using System.Data;
using HSExamBusiness.SchoolOrgStructure;

namespace HSExamBusiness.FuncLimit
{
    /// <summary>
    /// 用户辅助类
    /// </summary>
    public class AccountHelper:BaseHSExam<AccountInfor>
    {
        /// <summary>
        /// Account ID given to the constructor, or -1 when none was given; GetRight treats -1 as no
        /// account loaded.
        /// </summary>
        int _accountID = 0;

        /// <summary>
        /// 构造函数
        /// </summary>
        public AccountHelper(int accountID)
            : base(new AccountInfor())
        {
            _accountID = accountID;
            // Passes the account ID under the key AccountId together with the base entity by ref.
            // GetRight later reads the Account rows that this lookup leaves in BusinessEntity.
            GetStuEntityBySingleParam("AccountId", accountID, ref _entity);
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public AccountHelper()
            : base(new AccountInfor())
        {
            // The -1 marker makes GetRight return false before it touches BusinessEntity.
            _accountID = -1;
        }

        /// <summary>
        /// 通过用户ID获取该用户的角色权限字符
        /// </summary>
        /// <param name="accountID">用户ID</param>
        /// <returns>角色权限字符</returns>
        public string GetRightsStringByAccountID(int accountID)
        {
            // Collects every RightId granted to any role held by the given account, so a right
            // shared by two roles appears twice.
            string strSql = "SELECT    RoleRight.RightId "
            + "FROM      AccountRole INNER JOIN "
                              + "RoleRight ON AccountRole.RoleId = RoleRight.RoleId "
                             + string.Format("WHERE     (AccountRole.AccountId = {0})", accountID);
            DataTable dt = new DataTable();
            GetStuDxb.FillSingleDataTable(dt, strSql);
            // Each ID is written with a leading '#', and one closing '#' is added after the loop.
            // Rights 3 and 7 give "#3#7#", so every ID sits between two '#' characters; an account
            // with no rights gives "#".
            string strRights = "";
            foreach (DataRow row in dt.Rows)
            {
                strRights += string.Format("#{0}", row[0].ToString());
            }
            strRights += "#";
            return strRights;
        }

        public bool GetRight(int funcID)
        {
            if (_accountID == -1)
            {
                return false;
            }
            
            // Zero rows means no account was found and more than one is ambiguous; both deny
            // access.
            if (BusinessEntity.Account.Count != 1)
            {
                return false;
            }
            // Only InputInfor, TakePhoto and AllAround are checked. Roster, SetAreaType,
            // ValidateAreaType and any other value fall to default and are denied.
            switch (funcID)
            {
                case (int)FunctionEnums.InputInfor:
                    //只有高升办可有此权限
                    return RightJudge.CanValidateAreaType(BusinessEntity.Account[0].FrameworkId);
                case (int)FunctionEnums.TakePhoto:
                    return RightJudge.CanAccessExamStudentCount(BusinessEntity.Account[0].FrameworkId);
                case (int)FunctionEnums.AllAround:
                    return RightJudge.CanAccessAreaTypeManager(BusinessEntity.Account[0].FrameworkId);
                default:
                    return false;
            }
        }
    }

    static class RightJudge
    {
        /// <summary>
        /// 只有高升办可以有权限
        /// </summary>
        /// <param name="frameworkID"></param>
        /// <returns></returns>
        public static bool CanValidateAreaType(int frameworkID)
        {
            OrgStructureHelper helper = new OrgStructureHelper();
            SchoolStructure.OrgFrameworkRow row = helper.BusinessEntity.OrgFramework.FindByFrameworkId(frameworkID);
            // Only organisation type 1 passes.
            if (row.CityOrgRow.OrgType == 1 )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 只有教育局或高升办有访问权限
        /// </summary>
        /// <param name="frameworkID"></param>
        /// <returns></returns>
        public static bool CanAccessExamStudentCount(int frameworkID)
        {
            OrgStructureHelper helper = new OrgStructureHelper();
            SchoolStructure.OrgFrameworkRow row = helper.BusinessEntity.OrgFramework.FindByFrameworkId(frameworkID);
            // Organisation types 1 and 2 pass; every other type is denied.
            if (row.CityOrgRow.OrgType == 1 || row.CityOrgRow.OrgType == 2)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 只有frameworkid为1的用户才有访问权限（初始化数据超级管理员，这个表中唯一一条frame为1的数据）
        /// </summary>
        /// <param name="frameworkID"></param>
        /// <returns></returns>
        public static bool CanAccessAreaTypeManager(int frameworkID)
        {
            // Grants access by the framework ID alone, without any organisation lookup; only ID 1
            // passes.
            if (frameworkID == 1)
            {
                return true;
            }
            return false;
        }
    }
}
