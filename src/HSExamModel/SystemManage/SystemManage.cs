/*
 * Declares enums and plain entity classes for system management: regions, applications and roles,
 * organisation types, accounts, organisations and a Paging holder. They only hold values, and the
 * enums name integer codes that the entities store in byte or short fields.
 */
namespace HSExamModel.SystemManage
{
    #region 枚举
    /// <summary>
    /// 机构类型（C_OrgType.OrgTypeCode）
    /// </summary>
    public enum OrgType
    {
        /// <summary>
        /// 市教育局
        /// </summary>
        City = 1
    }

    /// <summary>
    /// 账户类型
    /// </summary>
    public enum AccountType
    {
        /// <summary>
        /// 管理员
        /// </summary>
        Administrator = 1
    }
    #endregion

    #region 实体
    /// <summary>
    /// 分页
    /// </summary>
    public class Paging
    {
        /// <summary>
        /// The caller sets PageSize and CurrentPage, as Program does with 10 and 1; PageCount and
        /// RecordCount stay 0 unless something writes them.
        /// </summary>
        public int PageSize { get; set; }
        public int CurrentPage { get; set; }
        public int PageCount { get; set; }
        public int RecordCount { get; set; }
    }

    /// <summary>
    /// 地区：C_CityRegion
    /// </summary>
    public class CCityregion
    {
        public int RegionId { get; set; }
        public string RegionCode { get; set; }
        public string CodeName { get; set; }
        /// <summary>
        /// A plain int, so a region saved without a parent carries 0, as 河池市 does in Program.
        /// </summary>
        public int ParentRegionId { get; set; }
    }

    /// <summary>
    /// 应用：ApplicationKind
    /// </summary>
    public class ApplicationKind
    {
        public int AppId { get; set; }
        public string AppName { get; set; }
    }

    /// <summary>
    /// 应用角色：ApplicationRole
    /// </summary>
    public class ApplicationRole
    {
        public int RoleId { get; set; }
        public int AppId { get; set; }
        public string RoleName { get; set; }
        public short OrgTypeCode { get; set; }
        public byte RoleType { get; set; }
    }

    /// <summary>
    /// 机构类型：C_OrgType
    /// </summary>
    public class C_OrgType
    {
        public short OrgTypeCode { get; set; }
        public string CodeName { get; set; }
    }

    /// <summary>
    /// 账户：Account
    /// </summary>
    public class Account
    {
        public int AccountId { get; set; }
        public int FrameworkId { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Name { get; set; }
        public string MobilePhone { get; set; }
        public byte Status { get; set; }
        public string IdentifyCode { get; set; }
        public short OrgTypeCode { get; set; }
        /// <summary>
        /// Stored as a byte, so comparing it with AccountType.Administrator needs a cast;
        /// (byte)AccountType.Administrator is 1.
        /// </summary>
        public byte AccountType { get; set; }
    }

    /// <summary>
    /// 机构：CityOrg
    /// </summary>
    public class CityOrg
    {
        public int OrgId { get; set; }
        public string OrgName { get; set; }
        /// <summary>
        /// OrgType has int as its underlying type while this field is a byte, so comparing the two
        /// needs an explicit cast, e.g. (byte)OrgType.City gives 1.
        /// </summary>
        public byte OrgType { get; set; }
        public int ParentOrgId { get; set; }
        public int RegionId { get; set; }
        public int SchoolingGradeId { get; set; }
        public byte Status { get; set; }
        public string Comment { get; set; }
    }
    #endregion
}
