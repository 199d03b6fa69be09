/*
 * Checks that the token manager accepts a username token with the expected password and throws
 * SecurityException otherwise, and that an AccountHelper built without an account reports no right
 * for any function checked.
 */
using System.Security;
using HSExamBusiness.FuncLimit;
using Microsoft.Web.Services3.Security.Tokens;
using WseUserTokenValidation;
using Xunit;

namespace HSExamBusiness.Tests
{
    public class WseTokenTests
    {
        [Fact]
        public void TokenIsAcceptedOnlyWithTheConfiguredPassword()
        {
            HighSchoolExamTokenManager manager = new HighSchoolExamTokenManager();

            // No assertion here: the test fails if this call throws for the correct password.
            manager.VerifyToken(new UsernameToken("school", "hsexam-test-password"));
            Assert.Throws<SecurityException>(() => manager.VerifyToken(new UsernameToken("school", "wrong")));
        }

        [Fact]
        public void AccountHelperWithoutAccountHasNoRight()
        {
            AccountHelper helper = new AccountHelper();

            Assert.False(helper.GetRight((int)FunctionEnums.InputInfor));
            Assert.False(helper.GetRight((int)FunctionEnums.AllAround));
        }
    }
}
