// Stand-in for Microsoft.Web.Services3.Security.Tokens (WSE 3.0, not served): the user-name token and the
// token manager that a web service's WSE host asks for a user's password.
using System;
using System.Security;
using System.Xml;

namespace Microsoft.Web.Services3.Security.Tokens
{
    /// <summary>
    /// 用户名令牌
    /// </summary>
    public class UsernameToken
    {
        public UsernameToken(string username, string password)
        {
            Username = username;
            Password = password;
        }

        public string Username { get; private set; }

        public string Password { get; private set; }
    }

    /// <summary>
    /// 用户名令牌管理器: 主机调用VerifyToken, 由AuthenticateToken给出该用户的密码
    /// </summary>
    public class UsernameTokenManager
    {
        public UsernameTokenManager()
        {
        }

        public UsernameTokenManager(XmlNodeList configData)
        {
        }

        /// <summary>
        /// 返回令牌用户的密码
        /// </summary>
        protected virtual string AuthenticateToken(UsernameToken token)
        {
            throw new NotSupportedException("No user store: override AuthenticateToken.");
        }

        /// <summary>
        /// 校验令牌: 密码不符时抛出异常
        /// </summary>
        public void VerifyToken(UsernameToken token)
        {
            if (token.Password == null || token.Password != AuthenticateToken(token))
            {
                throw new SecurityException(string.Format("The security token of user {0} could not be authenticated.", token.Username));
            }
        }
    }
}
