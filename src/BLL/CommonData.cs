/*
 * Supplies the two connection names used by BaseHSExam, each read from an appSettings key with a
 * built-in fallback name.
 */
using System.Configuration;

namespace HSExamBusiness
{
    internal static class CommonData
    {
        #region 学生状态跟踪数据库连接
        /// <summary>
        /// 学生状态跟踪数据库连接
        /// </summary>
        public static string StudentStatusConnection
        {
            get
            {
                // If the DXBConfig1 key is absent, the indexer yields null and StudentStatus is
                // returned. A present but empty value is returned as is.
                string str = "DXBConfig1";
                if (ConfigurationSettings.AppSettings[str] != null)
                {
                    return ConfigurationSettings.AppSettings[str];
                }
                return "StudentStatus";
            }
        }
        #endregion
        #region 高中招生系统数据库连接
        /// <summary>
        /// 高中招生系统数据库连接
        /// </summary>
        public static string HighSchoolExamConnection
        {
            get
            {
                string str = "DXBConfig";
                if (ConfigurationSettings.AppSettings[str] != null)
                {
                    return ConfigurationSettings.AppSettings[str];
                }
                return "HighSchoolExam";
            }
        }
        #endregion
    }
}
