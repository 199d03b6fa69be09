/*
 * Plugs a username-token manager into WSE message security. WSE compares the string returned by
 * AuthenticateToken with the password sent in the token, so every username is checked against the
 * single HSExamWSE application setting. The constructor that takes configuration nodes passes them
 * straight to the base manager.
 */
using System;
using System.Configuration;
using System.Security.Cryptography;
using System.Xml;
using Microsoft.Web.Services3.Security.Tokens;
namespace WseUserTokenValidation
{
    /// <summary>
    /// 由MSDN上的例子改编
    /// </summary>
    [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, Flags = System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
    public class HighSchoolExamTokenManager : UsernameTokenManager
    {
        public HighSchoolExamTokenManager(){
        }

        /// <summary>
        /// 用来从web service 的config文件中读取XmlNodeList
        /// </summary>
        /// <param name="configData"></param>
        public HighSchoolExamTokenManager(XmlNodeList configData)
            : base(configData){
        }

        /// <summary>
        /// 此方法是WSE固定格式的一个重写
        /// 此处改为适用高招系统
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        protected override string AuthenticateToken(UsernameToken token)
        {
            // The username is not read: any user presenting this configured value as password is
            // accepted.
            return ConfigurationSettings.AppSettings["HSExamWSE"];
        }
    }
}
